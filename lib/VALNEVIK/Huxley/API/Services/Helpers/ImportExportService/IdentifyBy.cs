namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which field tells the imported cards apart.</summary>
    public enum IdentifyBy
    {
        Name,
        CardID
    }
}
