/*
 * Loads superannuation guarantee payroll categories for editing and saves the new rates entered
 * against them. SaveChanges checks the rows, asks for confirmation, then passes a map from
 * category Id to new rate to the service in a single call.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.SuperRateChangeAssistant;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.SuperRateChangeAssistant
{
    public class SuperRateChangeAssistantController : BaseControllerObjects<ISuperannuationExpensePayrollCategoryService, ISuperannuationExpensePayrollCategory, UISuperRateChangePayrollCategory>
    {
        private readonly IMessageBoxAlert _messageBoxAlert;

        public SuperRateChangeAssistantController() : this(new MessageBoxAlert())
        {
        }

        internal SuperRateChangeAssistantController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        /// <summary>
        /// Highest CalculationBasisPercentage first, with ties sorted by Description.
        /// </summary>
        protected override IEnumerable<ISuperannuationExpensePayrollCategory> GetDataObjectList()
        {
            return ObjectService.GetSuperannuationGuaranteeCategories().OrderByDescending(pc => pc.CalculationBasisPercentage).ThenBy(pc => pc.Description);
        }

        public bool SaveChanges()
        {
            // A new rate on an unchecked row blocks saving with an error, so no changes are
            // written.
            if (DataList.Any(l => !l.Checked && l.NewRate.HasValue))
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.SuperRateChangeAssistant_UnselectedCategoryMessage);
                return false;
            }

            // Cancel at the confirmation leaves every rate unchanged and returns false.
            if (_messageBoxAlert.Show(MessageBoxAlertType.Question, Languages.SuperRateChangeAssistant_ConfirmationMessage, MessageBoxAlertButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
                return false;

            // Checked rows whose rate is unchanged are left out; for example, old 9.5 and new 10
            // is sent, while old 10 and new 10 is not.
            var selectedCategories = DataList.Where(l => l.Checked && l.NewRate.HasValue && l.OldRate != l.NewRate);
            var categoryIdNewRateMap = new Dictionary<int, decimal>();
            // Dictionary.Add throws ArgumentException if two selected rows share an Id.
            foreach (var selectedCategory in selectedCategories)
                categoryIdNewRateMap.Add(selectedCategory.Id, selectedCategory.NewRate.Value);

            ObjectService.UpdateSuperRatesForPayrollCategories(categoryIdNewRateMap);

            return true;
        }
    }
}
