/*
 * Lists the business insight tiles. Members take implicit values counting up from zero, so
 * inserting or reordering members changes any stored or compared numeric values.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The business insight tiles; a tile's value is its place in the default order.</summary>
    public enum BusinessInsightsType
    {
        /// <summary>
        /// AccountBalance is zero, which is also the default of an uninitialised field of this
        /// type.
        /// </summary>
        AccountBalance,
        Budget,
        CashBalance,
        IncomeAndExpence,
        NetProfit,
        NetProfitBeforTax,
        ProfitMargin,
        AccountReceivable,
        AverageCollectionPeriod,
        OverDueAccounts,
        OverDueAccountsAverageDays,
        AccountPayable,
        OverDuebills,
        OverDuebillsAverageDays,
        AverageCreditPeriod,
        InventoryTurnoverDays,
        SaletoInventoryRatio,
        FinishedStock,
        SalesGraph,
        TopCustomersSales,
        GrossMargin,
        TopClientSales,
        OperationExpencesToSales,
        BIMClosingbalance,
        MyCashBalance,
        MyCashIncomeandExpense,
        MyCashBalanceGraph
    }
}
