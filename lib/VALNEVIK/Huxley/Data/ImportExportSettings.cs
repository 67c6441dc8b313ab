using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.Data
{
    public class ImportExportSettings : IImportExportSettings
    {
        public string ImportFileName { get; set; }
        public string ImportLogFileName { get; set; }
        public ImportFileFormat ImportFileFormat { get; set; }
        public ImportFirstLine ImportFirstLineContent { get; set; }
        public ImportExportSubTypes ImportExportSubType { get; set; }
        public IList<ImportPropertyMapping> ImportMappings { get; } = new List<ImportPropertyMapping>();
        public IImportService ImportService { get; set; }
        public IList<IImportResult> ImportResults { get; } = new List<IImportResult>();
        public int ImportRecordsWithoutError => ImportResults.Count(r => r.Type == ImportResultType.Success);
        public int ImportRecordsWithWarning => ImportResults.Count(r => r.Type == ImportResultType.ValidationWarning);
        public int ImportRecordsSkipped => ImportResults.Count(r => r.Type == ImportResultType.ValidationError);

        public IList<ImportMapping> GetBLImportMappings()
        {
            return ImportMappings.Where(m => m.ColumnIndex >= 0)
                .Select(m => new ImportMapping { ColumnIndex = m.ColumnIndex, HeaderName = m.Header, PropertyName = m.Property })
                .ToList();
        }

        public ImportParameters GetImportParameters()
        {
            return new ImportParameters { SubType = ImportExportSubType };
        }
    }
}
