using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The payroll settings as payroll setup keeps them: none until payroll is set up.</summary>
    public interface IIntPayrollSettingsService : IBusinessObjectService<IPayrollSettings>
    {
        IPayrollSettings GetPayrollSettings();
        IPayrollSettings InsertDefaultPayrollSettings();
        void InsertPayrollSettingsAndSystemPayrollCategories(IPayrollSettings settings);
    }
}
