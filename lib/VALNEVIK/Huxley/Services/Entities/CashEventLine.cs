namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>A spend or receive money line as the posting rules read it.</summary>
    public class CashEventLine
    {
        public CashEventLine(int? accountId, int? taxCodeId, decimal amount, string memo)
        {
            AccountId = accountId;
            TaxCodeId = taxCodeId;
            Amount = amount;
            Memo = memo;
        }

        public int? AccountId { get; }
        public int? TaxCodeId { get; }
        public decimal Amount { get; }
        public string Memo { get; }
    }
}
