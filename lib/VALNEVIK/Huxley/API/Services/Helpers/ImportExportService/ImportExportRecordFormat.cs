namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>The kind of file an import reads.</summary>
    public enum ImportExportRecordFormat
    {
        Txt
    }
}
