/*
 * A recorded employee payment: its dates and pay period, the employee, the account and method, the
 * pay lines and the allocation breakdown. Id zero marks an event that has not been saved yet.
 * Every collection starts empty.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A recorded pay (paycheque): the employee's pay lines for the period and the net amount paid from the account.</summary>
    public class EmployeePaymentEvent : IEmployeePaymentEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime PaymentDate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public DateTime DateOccurred => PaymentDate;

        public DateTime PayPeriodStart { get; set; }
        public DateTime PayPeriodEnd { get; set; }
        public Guid PayRunId { get; set; }
        public Guid Uid { get; set; }
        public int EmployeeId { get; set; }
        public int AccountId { get; set; }
        public PaymentMethodEmployee PaymentMethod { get; set; }
        public string Memo { get; set; }
        public string StatementText { get; set; }
        public bool IsReversal { get; set; }
        public bool ChequeAlreadyPrinted { get; set; }
        public List<string> ReimbursedLines { get; set; } = new List<string>();
        public StpPayRunStatus OriginalEventStpPayRunStatus { get; set; }
        public IDictionary<int, IEmployeePaymentEventAllocation> EmployeePaymentEventAllocations { get; set; } = new Dictionary<int, IEmployeePaymentEventAllocation>();
        public VALNEVIK.Huxley.API.Enums.DocumentAction PaySlipStatus { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Typed as concrete records, so template lines must be converted (EmployeePayLine.Records)
        /// before they go in here.
        /// </summary>
        public List<EmployeePayLine> Lines { get; set; } = new List<EmployeePayLine>();
    }
}
