using System;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>A row of the pay liabilities screen: a liability (of all the pays listed, for a category) and whether it is ticked to be paid.</summary>
    public class UIPayLiabilityInformation
    {
        public UIPayLiabilityInformation(int id, string payrollCategoryName, string employeeName, string superannuationFundName, decimal amount, int cardId, int payrollCategoryId, PayLiabilityType liabilityType, SuperannuationType superannuationType, DateTime dateOccurred, bool isChecked)
        {
            Id = id;
            PayrollCategoryName = payrollCategoryName;
            EmployeeName = employeeName;
            SuperannuationFundName = superannuationFundName;
            Amount = amount;
            CardId = cardId;
            PayrollCategoryId = payrollCategoryId;
            LiabilityType = liabilityType;
            SuperannuationType = superannuationType;
            DateOccurred = dateOccurred;
            Checked = isChecked;
        }

        public int Id { get; }
        public string PayrollCategoryName { get; }
        public string EmployeeName { get; }
        public string SuperannuationFundName { get; }
        public decimal Amount { get; }
        public int CardId { get; }
        public int PayrollCategoryId { get; }
        public PayLiabilityType LiabilityType { get; }
        public SuperannuationType SuperannuationType { get; }
        public DateTime DateOccurred { get; }
        public bool Checked { get; set; }

        /// <summary>Shown as undone by a reversal.</summary>
        public bool Reversal { get; set; }
    }
}
