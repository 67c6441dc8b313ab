using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Payroll
{
    /// <summary>A screen's service that only checks records; the record is saved through its screen context.</summary>
    public interface IValidationService : IServiceBase
    {
    }
}
