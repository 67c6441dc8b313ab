namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>A screen's service that only checks records; the record is saved through its screen context.</summary>
    public interface IValidationService : IServiceBase
    {
    }
}
