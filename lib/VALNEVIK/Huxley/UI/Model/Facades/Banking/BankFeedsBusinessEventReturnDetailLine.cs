namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A line of the transaction a bank feed line was matched to: its account and amount.</summary>
    public class BankFeedsBusinessEventReturnDetailLine
    {
        public int AccountId { get; set; }
        public decimal Amount { get; set; }
    }
}
