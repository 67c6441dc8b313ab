namespace VALNEVIK.Huxley.API.Entities
{
    public enum SubAccountType
    {
        Undefined,
        Bank,
        AccountsReceivable,
        OtherCurrentAsset,
        FixedAsset,
        OtherAsset,
        CreditCard,
        AccountsPayable,
        OtherCurrentLiability,
        LongTermLiability,
        OtherLiability,
        Equity,
        Income,
        CostOfSales,
        Expense,
        OtherIncome,
        OtherExpense
    }
}
