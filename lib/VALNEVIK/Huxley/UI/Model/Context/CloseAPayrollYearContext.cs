using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The close payroll year assistant's session: reads the payroll year and the pay run in
    /// progress, and closes the year by deleting that pay run and making the new year current.
    /// </summary>
    public class CloseAPayrollYearContext : UIContext, ICloseAPayrollYearContext
    {
        public CloseAPayrollYearContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Payroll history is pays recorded (events) and liabilities or superannuation paid from them (registers).</summary>
        public CloseAPayrollYearContainer GetContainerObject()
        {
            var settings = CreateService<IPayrollSettingsService>(false).GetPayrollSettings();
            return new CloseAPayrollYearContainer
            {
                PayrollSettings = settings,
                PayRunStatus = new PayRunStatus { SavedPayRunDocumentId = settings.ActivePayRunId },
                HasEvents = Database.FindAll<IEmployeePaymentEvent>().Any(),
                HasRegisters = Database.FindAll<IPayLiabilityEvent>().Any() || Database.FindAll<IPaySuperannuationEvent>().Any(),
            };
        }

        public void CloseAPayrollYear(int newYear)
        {
            var settingsService = CreateService<IPayrollSettingsService>(false);
            var settings = settingsService.GetPayrollSettings();
            if (settings.ActivePayRunId.HasValue)
            {
                CreateService<IPayRunService>(false).DeleteItem(settings.ActivePayRunId.Value);
                settings = settingsService.GetPayrollSettings();
            }
            settings.CurrentYear = newYear;
            settingsService.UpdateItem(settings);
        }
    }
}
