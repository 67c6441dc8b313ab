namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    /// <summary>How a transaction recap is laid out: plainly, with foreign currency amounts, or as a cash transaction summary.</summary>
    public enum RecapDisplayType
    {
        Default,
        ForeignCurrency,
        CashTransactionSummaryTransfer
    }
}
