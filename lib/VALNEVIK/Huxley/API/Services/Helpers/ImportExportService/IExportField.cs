namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>A field an export can write, and its column heading.</summary>
    public interface IExportField
    {
        ImportExportAttributeName ImportExportAttribute { get; }
        string Name { get; set; }
    }
}
