using System.Collections.Generic;
using System.IO;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>Imports a data file exported by the retail point-of-sale program.</summary>
    public interface IRetailManagerImportService : IServiceBase
    {
        event ImportRetailManagerProgress ImportRetailManagerProgress;
        IImportExportContext OpenData(Stream stream);
        string GetHeader(IImportExportContext data);
        /// <summary>Suppressing changes checks the file without recording it.</summary>
        IEnumerable<IImportResult> ImportData(IImportExportContext data, bool suppressChanges);
    }
}
