using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashPaymentLine : ICashPaymentEventLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        /// <summary>Charged on to the customer of the line's job.</summary>
        public bool IsReimbursed { get; set; }
        public decimal Amount { get; set; }
        public int? TaxCodeId { get; set; }
        public string Memo { get; set; }
    }
}
