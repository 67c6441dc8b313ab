namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>Which accounts an account list or lookup offers.</summary>
    public enum AccountListType
    {
        All,
        BankAccount,
        BankAccounts,
        DefaultAccountCombo,
        OtherMoneyReceipts,
        WithOutJournalControlAccounts,
    }
}
