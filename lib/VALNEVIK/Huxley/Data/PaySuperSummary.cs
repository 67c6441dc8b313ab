/*
 * A flat projection of one superannuation amount from an employee payment event line: the payroll
 * category, card, optional fund, account, amount, payment date, pay period, and whether it is a
 * reversal.
 */
using System;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    public class PaySuperSummary : IPaySuperSummaryProjection
    {
        public int EmployeePaymentEventId { get; set; }
        public int EmployeePaymentEventLineId { get; set; }
        public int PayrollCategoryId { get; set; }
        public int CardId { get; set; }
        public int? SuperannuationFundId { get; set; }
        public string SuperannuationFundName { get; set; }
        public int AccountId { get; set; }
        public decimal Amount { get; set; }
        public DateTime DateOccurred { get; set; }
        public DateTime PayPeriodStart { get; set; }
        public DateTime PayPeriodEnd { get; set; }
        public bool IsReversal { get; set; }
    }
}
