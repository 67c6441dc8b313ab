/*
 * One row of pay liabilities: the payroll category, employee and superannuation fund names, the
 * amount, card and category ids, the liability and superannuation types, and the date. Checked is
 * a plain flag with no link to the other fields.
 */
using System;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PayLiabilitySummary : IPayLiabilitySummary
    {
        public int Id { get; set; }
        public string PayrollCategoryName { get; set; }
        public string EmployeeName { get; set; }
        public string SuperannuationFundName { get; set; }
        public decimal Amount { get; set; }
        public int CardId { get; set; }
        public int PayrollCategoryId { get; set; }
        public PayLiabilityType LiabilityType { get; set; }
        public SuperannuationType SuperannuationType { get; set; }
        public DateTime DateOccurred { get; set; }
        public bool Checked { get; set; }
    }
}
