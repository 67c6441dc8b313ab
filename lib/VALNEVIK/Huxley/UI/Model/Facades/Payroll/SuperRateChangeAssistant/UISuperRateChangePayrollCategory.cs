/*
 * Wraps a super guarantee category for the rate change assistant. The id, description and present
 * rate are read from the category. The tick and the new rate are kept only in this wrapper and
 * raise change notices when set.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.SuperRateChangeAssistant
{
    /// <summary>A super guarantee category with its present rate and the new rate chosen for it.</summary>
    public class UISuperRateChangePayrollCategory : UIObject<ISuperannuationExpensePayrollCategory>
    {
        /// <summary>
        /// Starts unticked, and NewRate starts null, so nothing is chosen until the user picks it.
        /// </summary>
        private bool _checked;
        private decimal? _newRate;

        public UISuperRateChangePayrollCategory()
        {
        }

        public UISuperRateChangePayrollCategory(ISuperannuationExpensePayrollCategory category) : base(category)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;

        /// <summary>
        /// Read from CalculationBasisPercentage on every read; setting NewRate does not change it.
        /// </summary>
        public decimal OldRate => BusinessObject.CalculationBasisPercentage;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                OnPropertyChanged(nameof(Checked));
            }
        }

        public decimal? NewRate
        {
            get { return _newRate; }
            set
            {
                _newRate = value;
                OnPropertyChanged(nameof(NewRate));
            }
        }
    }
}
