namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    /// <summary>Which records an export takes.</summary>
    public interface IExportCriteria
    {
    }
}
