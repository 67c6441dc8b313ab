using System;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A line of a recorded pay accruing superannuation, as the pay superannuation screen lists it.</summary>
    public interface IPaySuperSummaryProjection
    {
        int EmployeePaymentEventId { get; }
        int EmployeePaymentEventLineId { get; }
        int PayrollCategoryId { get; }
        int CardId { get; }
        int? SuperannuationFundId { get; }
        string SuperannuationFundName { get; }
        int AccountId { get; }
        decimal Amount { get; set; }
        DateTime DateOccurred { get; }
        DateTime PayPeriodStart { get; }
        DateTime PayPeriodEnd { get; }
        bool IsReversal { get; set; }
    }
}
