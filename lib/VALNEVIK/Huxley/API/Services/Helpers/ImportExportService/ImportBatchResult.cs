using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>The results of the records an import has just recorded.</summary>
    public class ImportBatchResult
    {
        public IList<IImportResult> Result { get; set; }
    }
}
