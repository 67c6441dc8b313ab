namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>What a bank feed rule makes of the feed lines it matches.</summary>
    public enum BankFeedRuleType
    {
        SpendMoney,
        ReceiveMoney,
        Bills,
        Invoices,
        SpendMoney_Miscellaneous = SpendMoney,
        ReceiveMoney_Miscellaneous = ReceiveMoney,
        Bills_PurchasesAndOrders = Bills,
        Invoices_QuotesAndOrders = Invoices
    }
}
