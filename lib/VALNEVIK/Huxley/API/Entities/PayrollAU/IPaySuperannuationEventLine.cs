using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line of a superannuation payment: what one line of a recorded pay accrued for the employee's super fund, debited to the account it is owed in.</summary>
    public interface IPaySuperannuationEventLine : IBusinessObject
    {
        int EmployeePaymentEventId { get; set; }
        int EmployeePaymentEventLineId { get; set; }
        int? SuperannuationFundId { get; set; }
        int AccountId { get; set; }
        MutableAmount Amount { get; set; }
        DateTime PayPeriodStart { get; set; }
        DateTime PayPeriodEnd { get; set; }
        bool IsReversal { get; set; }
    }
}
