using System;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A liability a recorded pay accrued and that is not paid yet: the pay, its employee, the category and amount.</summary>
    public interface IPayLiabilitySummary
    {
        int Id { get; }
        string PayrollCategoryName { get; }
        string EmployeeName { get; }
        string SuperannuationFundName { get; }
        decimal Amount { get; }
        int CardId { get; }
        int PayrollCategoryId { get; }
        PayLiabilityType LiabilityType { get; }
        SuperannuationType SuperannuationType { get; }
        DateTime DateOccurred { get; }
        bool Checked { get; set; }
    }
}
