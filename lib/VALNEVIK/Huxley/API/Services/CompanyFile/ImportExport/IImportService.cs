using System.Collections.Generic;
using System.IO;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>Reads tab or comma separated import files and adds their records to the company file.</summary>
    public interface IImportService : IServiceBase
    {
        IUICache Cache { get; set; }
        IImportExportContext OpenData(Stream stream, string format, bool hasHeader);
        IEnumerable<IImportResult> ImportData(IImportExportContext data, IList<ImportMapping> mappings, ImportParameters parameters, bool validateOnly);
    }
}
