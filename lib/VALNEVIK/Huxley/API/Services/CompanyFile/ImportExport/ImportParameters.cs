using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>What kind of record an import makes.</summary>
    public class ImportParameters
    {
        public ImportExportSubTypes SubType { get; set; }
    }
}
