namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>The purpose a linked (default) account serves.</summary>
    public enum DefaultAccountSettingType
    {
        NoSetting,
        Bank,
        Income,
        Expense,
        COS,
        AccountsReceivable,
        AccountsPayable,
        CreditCard,
        SalesTaxOutputTax,
        GlAccount,
        SalesDiscount,
        EmployeeLiabilities,
        PaidLeave,
        LongServiceLeave,
        SuperannuationLiability,
        SalesBankInterest,
        SalePayrollTax,
        ExpenseSettingFreight,
        EmployeeExpenses,
        StandardPay,
        SidePay,
        PayrollTax,
        SuperannuationExpense,
        RetainedEarnings,
        CurrencyGainLoss,
        Electronic,
        UndepositedFunds,
        HistoricalAccount,
        CurrentEarnings,
        ElectronicAccount = Electronic,
        BankAccountCashPaymentsLinkedAccount,
        ChequeAccount1,
        TradeCreditors = AccountsPayable,
        DepositsPaid,
        DiscountsReceived,
        FinanceChargesReceived
    }
}
