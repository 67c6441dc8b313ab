/*
 * Editable wrapper over a tax payroll category. Each getter reads from the wrapped category. Each
 * setter first writes to the category and then raises a change notification under the property's
 * own name, so a bound view re-reads a value that is already stored.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UITaxesPayrollCategory : UIEntity<ITaxPayrollCategory>
    {
        public UITaxesPayrollCategory()
        {
        }

        public UITaxesPayrollCategory(ITaxPayrollCategory category) : base(category)
        {
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set
            {
                BusinessObject.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Null means no linked account and is passed through unchanged in both directions.
        /// </summary>
        public int? LinkedAccountId
        {
            get { return BusinessObject.LinkedAccountId; }
            set
            {
                BusinessObject.LinkedAccountId = value;
                OnPropertyChanged(nameof(LinkedAccountId));
            }
        }

        public STPCategory StpCategory
        {
            get { return BusinessObject.StpCategory; }
            set
            {
                BusinessObject.StpCategory = value;
                OnPropertyChanged(nameof(StpCategory));
            }
        }
    }
}
