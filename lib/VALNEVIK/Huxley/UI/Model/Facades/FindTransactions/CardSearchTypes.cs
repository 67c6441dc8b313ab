namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    /// <summary>The kinds of card transactions the simple search offers.</summary>
    public enum CardSearchTypes
    {
        AllCardTransactions,
        CompanyCardTransactions,
        CustomerCardTransactions,
        SupplierCardTransactions,
        StatementCardTransactions,
        BankCardTransactions
    }
}
