namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kinds of transaction form that remember their own tax inclusive setting.</summary>
    public enum TaxInclusiveFormType
    {
        Cash,
        ReceiveMoney,
        SpendMoney,
        Purchases,
        EnterSale
    }
}
