using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of a superannuation payment, with the payroll category and employee of the pay line it pays.</summary>
    public class PaySuperannuationEventLine : IPaySuperannuationEventLine
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int EmployeePaymentEventId { get; set; }
        public int EmployeePaymentEventLineId { get; set; }
        public int PayrollCategoryId { get; set; }
        public int CardId { get; set; }
        public int? SuperannuationFundId { get; set; }
        public int AccountId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public DateTime PayPeriodStart { get; set; }
        public DateTime PayPeriodEnd { get; set; }
        public bool IsReversal { get; set; }
    }
}
