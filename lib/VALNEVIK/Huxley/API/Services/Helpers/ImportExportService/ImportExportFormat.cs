using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>How the fields of an import or export file are separated; fixed means not chosen.</summary>
    public enum ImportExportFormat
    {
        Tab = ImportFileFormat.Tab,
        Comma = ImportFileFormat.Csv,
        Fixed
    }
}
