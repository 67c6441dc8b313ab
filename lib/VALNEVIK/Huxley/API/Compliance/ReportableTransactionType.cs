namespace VALNEVIK.Huxley.API.Compliance
{
    /// <summary>The kind of transaction a reportable payment to a contractor is.</summary>
    public enum ReportableTransactionType
    {
        SpendMoney,
        Bill
    }
}
