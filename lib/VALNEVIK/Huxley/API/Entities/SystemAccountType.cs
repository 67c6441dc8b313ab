namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The two groups of accounts: those of the balance sheet and those of profit and loss.</summary>
    public enum SystemAccountType
    {
        BalanceSheet,
        ProfitAndLoss
    }
}
