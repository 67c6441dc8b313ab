namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The groups the business insight tiles are arranged in.</summary>
    public enum BusinessInsightsGroups
    {
        Cashflow,
        Debtors,
        Creditors,
        Product,
        SalesRatios,
        KeyNumbers,
        MyAccount
    }
}
