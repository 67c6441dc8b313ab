/*
 * Payroll settings service with one added call returning the settings.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    public interface IPayrollSettingsService : IBusinessObjectService<IPayrollSettings>
    {
        IPayrollSettings GetPayrollSettings();
    }
}
