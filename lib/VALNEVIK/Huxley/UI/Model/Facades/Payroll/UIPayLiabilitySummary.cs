/*
 * Wraps one accrued liability for the pay liabilities list. The category, employee, fund, amount,
 * card, type and date are read from the summary, and only Checked can be changed.
 */
using System;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>A liability a recorded pay accrued, as the pay liabilities screen lists it.</summary>
    public class UIPayLiabilitySummary : UIObject<IPayLiabilitySummary>
    {
        public UIPayLiabilitySummary()
        {
        }

        public UIPayLiabilitySummary(IPayLiabilitySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string PayrollCategoryName => BusinessObject.PayrollCategoryName;
        public string EmployeeName => BusinessObject.EmployeeName;
        public string SuperannuationFundName => BusinessObject.SuperannuationFundName;
        public decimal Amount => BusinessObject.Amount;
        public int CardId => BusinessObject.CardId;
        public int PayrollCategoryId => BusinessObject.PayrollCategoryId;
        public PayLiabilityType LiabilityType => BusinessObject.LiabilityType;
        public SuperannuationType SuperannuationType => BusinessObject.SuperannuationType;
        public DateTime DateOccurred => BusinessObject.DateOccurred;

        public bool Checked
        {
            // This tick is stored on the summary itself rather than in the wrapper, so it stays
            // with the summary object. Setting it raises a change notice.
            get { return BusinessObject.Checked; }
            set { BusinessObject.Checked = value; OnPropertyChanged(nameof(Checked)); }
        }
    }
}
