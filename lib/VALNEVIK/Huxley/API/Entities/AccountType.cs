namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The classification of an account; the value is the first digit of its number.</summary>
    public enum AccountType
    {
        AllAccounts = -1,
        Balance = -2,
        Undefined = 0,
        Unknown = Undefined,
        Asset = 1,
        Liability = 2,
        Equity = 3,
        Revenue = 4,
        CostOfSales = 5,
        Expense = 6,
        OtherIncome = 8,
        OtherExpense = 9,
        // The retained and current earnings accounts, which the setup assistant tells apart from other equity.
        retearn = 10,
        prefit = 11,
        // The company itself, at the top of the account list.
        CompanyHeader = 12,
        Income = Revenue,
        currentasset = Asset,
        currentLiability = Liability,
        owner = Equity,
        income = Revenue,
        expense = Expense,
        oincome = OtherIncome,
        // A credit card account is a liability; operating expenses are expenses.
        CreditCard = Liability,
        OperatingExpense = Expense
    }
}
