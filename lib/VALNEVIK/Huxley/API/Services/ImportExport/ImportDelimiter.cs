namespace VALNEVIK.Huxley.API.Services.ImportExport
{
    /// <summary>What separates the fields of a file sent to the file import service.</summary>
    public enum ImportDelimiter
    {
        Tab,
        Comma
    }
}
