using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashPaymentLine : ICashPaymentEventLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public decimal Amount { get; set; }
        public int? TaxCodeId { get; set; }
        public string Memo { get; set; }
    }
}
