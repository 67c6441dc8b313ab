/*
 * Shows the super rate change prompt and acts on its result. OK opens the rate change assistant,
 * Ignore records the Ignored state in payroll settings, and Cancel or no result does nothing.
 */
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    public class SuperRateChangeAssistantUtility
    {
        public static void LaunchSuperRateChangeAssistant(IUIViewPresenter presenter, IUIContext context)
        {
            // The direct cast to DialogResult? assumes the dialog returns a DialogResult or null.
            var popupResult = (DialogResult?)presenter.ShowUIViewDialog(UIViewType.SuperRateChangeDialog, EntityInfo.Empty);
            if (!popupResult.HasValue || popupResult == DialogResult.Cancel) return;

            if (popupResult == DialogResult.OK)
            {
                presenter.ShowUIViewDialog(UIViewType.SuperRateChangeAssistant, EntityInfo.Empty);
                return;
            }

            // Persists Ignored by reading the current payroll settings, changing that one field
            // and writing the whole item back.
            if (popupResult == DialogResult.Ignore)
            {
                var payrollSettingsService = context.CreateService<IPayrollSettingsService>(false);
                var payrollSettings = payrollSettingsService.GetPayrollSettings();
                payrollSettings.SuperRateAssistantExecutionState = SuperRateAssistantState.Ignored;
                payrollSettingsService.UpdateItem(payrollSettings);
            }
        }
    }
}
