namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    /// <summary>Where Find Transactions is opened from, which tab it shows.</summary>
    public enum FindTransactionsType
    {
        LedgerAccess,
        PaySuper,
    }
}
