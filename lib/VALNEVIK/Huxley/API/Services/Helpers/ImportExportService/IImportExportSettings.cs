using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>An import's choices (file, format, kind of record, field matches) and its results.</summary>
    public interface IImportExportSettings
    {
        string ImportFileName { get; set; }
        string ImportLogFileName { get; set; }
        ImportFileFormat ImportFileFormat { get; set; }
        ImportFirstLine ImportFirstLineContent { get; set; }
        ImportExportSubTypes ImportExportSubType { get; set; }
        IList<ImportPropertyMapping> ImportMappings { get; }
        IImportService ImportService { get; set; }
        IList<IImportResult> ImportResults { get; }
        int ImportRecordsWithoutError { get; }
        int ImportRecordsWithWarning { get; }
        int ImportRecordsSkipped { get; }
        IList<ImportMapping> GetBLImportMappings();
        ImportParameters GetImportParameters();
    }
}
