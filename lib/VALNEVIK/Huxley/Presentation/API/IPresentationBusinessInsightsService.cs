/*
 * Declares the queries the business insights screens call: cash position and its estimates,
 * account balances by type, top customers, suppliers and items, money owed both ways, aged
 * receivables and payables, profit and sales graphs, and a cash flow worksheet. Results come back
 * as summary or collection interfaces ready for display, and several lists have a matching total
 * call. Many calls take today or a start date as a parameter rather than fixing it.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>Figures for the business insights screens, worked out from the stored accounts, sales and purchases.</summary>
    public interface IPresentationBusinessInsightsService : IServiceBase
    {
        Dictionary<int, int> GetUnallocatedTransactionCounts(DateTime dateFrom, DateTime dateTo, List<int> accountIds);
        IEnumerable<IBusinessInsightsCashPositionSummary> GetCashPosition();
        /// <summary>
        /// The detail and summary estimates take the same payroll flag and day range, so both can
        /// be drawn for one period.
        /// </summary>
        IEnumerable<IBusinessInsightsCashPositionEstimateDetailSummary> GetCashPositionEstimateDetail(bool isPayrollApplicable, DateTime firstDay, DateTime lastDay);
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> GetCashPositionEstimate(bool isPayrollApplicable, DateTime firstDay, DateTime lastDay);
        IEnumerable<IBusinessInsightsAccountsByTypeSummary> GetAccountsByType(AccountType accountType);
        /// <summary>
        /// Gives the total for the same account type that GetAccountsByType lists.
        /// </summary>
        decimal GetTotalAccountBalanceByType(AccountType accountType);
        IEnumerable<IBusinessInsightsAccountGraphByTypeSummary> GetAccountGraphByType(AccountType accountType);
        IEnumerable<IBusinessInsightsBankAccountCreditCardSummary> GetBankAccountCreditCard();
        decimal GetTotalAccountBalanceBySubType(SubAccountType subAccountType);
        IEnumerable<IBusinessInsightsItemProfitMarginSummary> GetItemProfitMargin(DateTime startDate);
        IEnumerable<IBusinessInsightsTopCustomersSummary> GetTopCustomers(DateTime startDate, int numberPeriods);
        IEnumerable<IBusinessInsightsTopSuppliersSummary> GetTopSuppliers(DateTime startDate, int numberPeriods);
        IEnumerable<IBusinessInsightsTopSellingItemsSummary> GetTopSellingItems(DateTime startDate, SellingItemsDisplayOptions displayOptions, bool includesInactiveItems);
        /// <summary>
        /// GetCustomersOwing lists against the given today, while GetCustomerOwedAmountTotal gives
        /// a single figure without a date.
        /// </summary>
        IEnumerable<IBusinessInsightsCustomersOwingSummary> GetCustomersOwing(DateTime today);
        decimal GetCustomerOwedAmountTotal();
        IEnumerable<IBusinessInsightsSuppliersOwedSummary> GetSuppliersOwed(DateTime today);
        decimal GetSuppliersOwedAmountTotal();
        IEnumerable<IBusinessInsightsCustomerSalesHistorySummary> GetCustomerSalesHistory(DateTime startDate);
        IEnumerable<IBusinessInsightsSupplierPurchaseHistorySummary> GetSupplierPurchaseHistory(DateTime startDate);
        /// <summary>
        /// Of the two overloads, this one takes the labels for owed and overdue amounts. The next
        /// takes the ageing settings themselves: daily or monthly ageing, three period lengths in
        /// days, and how monthly periods are identified.
        /// </summary>
        IEnumerable<IBusinessInsightsAgedReceivableSummary> GetAgedReceivables(ReceivablesAgingMethod method, string oweLabel, string overdueLabel, DateTime today);
        IEnumerable<IBusinessInsightsAgedReceivableSummary> GetAgedReceivables(ReceivablesAgingMethod method, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime today);
        IEnumerable<IBusinessInsightsAgedReceivableByCustomerSummary> GetAgedReceivablesByCustomer(ReceivablesAgingMethod method, DateTime today);
        /// <summary>
        /// Payables mirror the receivables pair of overloads, with PayablesAgingMethod in place of
        /// the receivables method.
        /// </summary>
        IEnumerable<IBusinessInsightsAgedPayableSummary> GetAgedPayables(PayablesAgingMethod method, string oweLabel, string overdueLabel, DateTime today);
        IEnumerable<IBusinessInsightsAgedPayableSummary> GetAgedPayables(PayablesAgingMethod method, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime today);
        IEnumerable<IBusinessInsightsAgedPayableBySupplierSummary> GetAgedPayablesBySupplier(PayablesAgingMethod method, DateTime today);
        /// <summary>
        /// The income and expenses graph and the cumulative income, expenses and profit graph share
        /// their collection type and take only a start date.
        /// </summary>
        IEnumerable<IBusinessInsightsCumulativePLCollection> GetIncomeExpensesGraph(DateTime startDate);
        IEnumerable<IBusinessInsightsCumulativePLCollection> GetCumulativeIncomeExpensesProfitGraph(DateTime startDate);
        IEnumerable<IBusinessInsightsCurrentMonthProfitabilityCollection> GetCurrentMonthProfitabilityGraph(DateTime currentDate);
        IEnumerable<IBusinessInsightsTopSpendingCollection> GetTopSpendingGraph(DateTime startDate, bool includesCostOfSales);
        IEnumerable<IBusinessInsightsCumulativeSalesForecastCollection> GetSalesForecast(DateTime fromDate);
        IEnumerable<IBusinessInsightsCumulativeSalesVSBudgetCollection> GetSalesVSBudget(DateTime fromDate);
        IEnumerable<IBusinessInsightsCumulativeSalesActivitiesCollection> GetMonthlySales(DateTime convertDate, DateTime fromDate);
        IEnumerable<IBusinessInsightsCumulativeSalesActivitiesCollection> GetSalesActivities(SalesActivitiesDisplayOptions displayOptions, bool showOpenSalesOnly, DateTime fromDate);
        /// <summary>
        /// Builds the worksheet for one account, looking ahead the given number of days from
        /// fromDate.
        /// </summary>
        IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> GetWorksheet(int accountId, int daysToLookAhead, DateTime fromDate);
        /// <summary>
        /// Pending sales take display options and the labels used for orders and quotes.
        /// </summary>
        IEnumerable<IBusinessInsightsPendingSalesSummary> GetPendingSales(PendingSalesDisplayOptions displayOptions, string orderLabel, string quoteLabel);
    }
}
