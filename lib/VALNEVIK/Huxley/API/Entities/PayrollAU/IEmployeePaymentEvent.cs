using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A recorded pay (paycheque): the employee paid, from which account and how, its number, the pay run it came from and the parts sent to bank accounts.</summary>
    public interface IEmployeePaymentEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime PaymentDate { get; set; }
        int EmployeeId { get; }
        int AccountId { get; set; }
        decimal Amount { get; }
        string Memo { get; set; }
        string StatementText { get; set; }
        PaymentMethodEmployee PaymentMethod { get; set; }
        Guid PayRunId { get; }
        bool IsReversal { get; }
        StpPayRunStatus OriginalEventStpPayRunStatus { get; set; }
        IDictionary<int, IEmployeePaymentEventAllocation> EmployeePaymentEventAllocations { get; }
    }
}
