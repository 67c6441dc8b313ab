using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>The pays of a pay run recorded with one payment method: how many and their total.</summary>
    public class ProcessPayrollResults
    {
        public ProcessPayrollResults(PaymentMethodEmployee paymentMethod, int totalCount, decimal totalAmount)
        {
            PaymentMethod = paymentMethod;
            TotalCount = totalCount;
            TotalAmount = totalAmount;
        }

        public PaymentMethodEmployee PaymentMethod { get; }
        public int TotalCount { get; }
        public decimal TotalAmount { get; }
        public int AccountId { get; set; }
    }
}
