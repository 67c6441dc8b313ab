using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;

namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Whether an import file's first line is a record or the names of its fields.</summary>
    public enum ImportExportFirstLine
    {
        Data = ImportFirstLine.Data,
        Header = ImportFirstLine.OutOrderHeader,
        HeaderLine = Header
    }
}
