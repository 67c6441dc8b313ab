namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    /// <summary>How an import file's fields are separated.</summary>
    public enum ImportFileFormat
    {
        Tab,
        Csv
    }
}
