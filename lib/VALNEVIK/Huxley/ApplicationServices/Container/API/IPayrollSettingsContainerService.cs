using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Tells the online onboarding service of changes to the company's payroll settings.</summary>
    public interface IPayrollSettingsContainerService : IServiceBase
    {
        void NotifySuperFundUpdate(PayrollSettingsContainer container);
    }
}
