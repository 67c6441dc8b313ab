namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A line of a bank deposit: money moved from the undeposited funds account into the bank.</summary>
    public interface ICashReceiptEventBankDepositLine : ICashReceiptEventLineBase
    {
        /// <summary>The id of the transaction whose money is deposited.</summary>
        int OriginalEventId { get; }
    }
}
