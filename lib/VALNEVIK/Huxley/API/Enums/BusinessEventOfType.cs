namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kind of business event a journal line was posted by.</summary>
    public enum BusinessEventOfType
    {
        None,
        GeneralJournal,
        SpendMoney,
        MoneyPayment,
        MoneyReceived,
        ReceivePayment,
        PayBills,
        PayEmployees,
        AccountTransfer,
        PaySuperannuation
    }
}
