/*
 * Builds dashboard figures for the presentation layer straight from the company file database,
 * each public method answering one chart or summary with newly built lists. Sales and purchases
 * are read as IAgedTransactionItem through Sales and Purchases, then grouped, aged or bucketed by
 * month in the private helpers Top, Owing, Monthly, PerMonth, Cumulative and Aged. Income and
 * expense figures come from the posted journal lines of PresentationFindTransactionService, typed
 * by account in IncomeExpenseLines, and ProfitAndLoss turns them into twelve monthly points.
 * Recurring amounts come from ScheduleService. Only the database reference is kept between calls,
 * so each call reflects the file as it stands then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Business insights worked out from the company file: account balances, the stored sales and
    /// purchases with what is still owing on them, and the lines posted to income and expense
    /// accounts. No budgets are kept in the file, so budget figures are empty.
    /// </summary>
    public class PresentationBusinessInsightsService : IPresentationBusinessInsightsService
    {
        /// <summary>
        /// Limit on rows in the top customers, suppliers, selling items and spending lists.
        /// </summary>
        private const int TopCount = 10;
        private readonly CompanyFileDatabase _database;

        public PresentationBusinessInsightsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>By account, the bank feed transactions dated in the range that are not yet allocated.</summary>
        public Dictionary<int, int> GetUnallocatedTransactionCounts(DateTime dateFrom, DateTime dateTo, List<int> accountIds)
        {
            // Both date ends are inclusive; an account with no matching transaction is absent from
            // the dictionary rather than mapped to 0.
            return _database.Table<BankFeedTransaction>()
                .Where(t => !t.IsAllocated && accountIds.Contains(t.AccountId) && t.Date >= dateFrom && t.Date <= dateTo)
                .GroupBy(t => t.AccountId)
                .ToDictionary(g => g.Key, g => g.Count());
        }

        public IEnumerable<IBusinessInsightsCashPositionSummary> GetCashPosition()
        {
            // Header accounts are left out, and credit card balances are listed as stored, with no
            // change of sign.
            return _database.Table<Account>()
                .Where(a => !a.IsHeader && (a.SubType == SubAccountType.Bank || a.SubType == SubAccountType.CreditCard))
                .Select(a => (IBusinessInsightsCashPositionSummary)new BusinessInsightsCashPositionSummary { AccountId = a.Id, AccountDescription = a.Name, SubType = a.SubType, Balance = a.CurrentBalance })
                .ToList();
        }

        /// <summary>
        /// Month by month from the first day to the last: recurring receipts and sales and the open
        /// invoices falling due (overdue ones in the first month) coming in, recurring payments and
        /// purchases and the open bills falling due going out, and the cash left from today's bank
        /// and credit card balances. No pay runs are kept in the file, so no payroll is estimated.
        /// </summary>
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> GetCashPositionEstimate(bool isPayrollApplicable, DateTime firstDay, DateTime lastDay)
        {
            // One entry per month from firstDay while before lastDay, keeping firstDay's day of
            // month: 15 Jan to 15 Apr gives 15 Jan, 15 Feb and 15 Mar, each window running to the
            // same day a month later.
            var months = new List<DateTime>();
            for (var month = firstDay; month < lastDay; month = month.AddMonths(1))
            {
                months.Add(month);
            }
            var schedules = new ScheduleService(_database);
            var incomeKinds = new[] { TemplateType.ReceiveMoneyAccountTransaction, TemplateType.SaleInvoiceSubTransaction };
            var expenseKinds = new[] { TemplateType.SpendMoneyAccountTransaction, TemplateType.PurchaseBillSubTransaction };
            // Sums open balances due before the month's window ends; the first month also takes
            // every earlier due date, so overdue items are counted once there. With firstDay 1
            // Mar, a bill due 10 Feb counts in March and one due 5 Apr in April.
            Func<IEnumerable<IAgedTransactionItem>, DateTime, decimal> due = (open, month) => open
                .Where(t => t.BalanceDue != 0 && t.DueDate < month.AddMonths(1) && (t.DueDate >= month || month == firstDay))
                .Sum(t => t.BalanceDue);
            // Builds one summary per month in the order of months, so the four series line up by
            // index in the loop below.
            Func<Func<DateTime, decimal>, List<IBusinessInsightsCashPositionEstimateSummary>> byMonth = amount => months
                .Select(m => (IBusinessInsightsCashPositionEstimateSummary)new BusinessInsightsCashPositionEstimateSummary { Month = m, Amount = amount(m) })
                .ToList();
            var recurringIncome = byMonth(m => schedules.DueAmount(incomeKinds, m, m.AddMonths(1)));
            // Sales() and Purchases() are read again from the database for each month.
            var invoices = byMonth(m => due(Sales(), m));
            var recurringExpenses = byMonth(m => schedules.DueAmount(expenseKinds, m, m.AddMonths(1)));
            var bills = byMonth(m => due(Purchases(), m));
            // Starting cash is the sum of bank balances less the sum of credit card balances,
            // detail accounts only.
            var cash = GetTotalAccountBalanceBySubType(SubAccountType.Bank) - GetTotalAccountBalanceBySubType(SubAccountType.CreditCard);
            var netCash = new List<IBusinessInsightsCashPositionEstimateSummary>();
            // Running total: each month's net flow is added to the previous closing figure. From
            // 1000 with 200 in and 50 out each month, NetCash reads 1150, 1300 and so on.
            for (var i = 0; i < months.Count; i++)
            {
                cash += recurringIncome[i].Amount + invoices[i].Amount - recurringExpenses[i].Amount - bills[i].Amount;
                netCash.Add(new BusinessInsightsCashPositionEstimateSummary { Month = months[i], Amount = cash });
            }
            // One summary carries all the series; its Amount is the cash after the last month, or
            // the starting cash when the range holds no month.
            return new[]
            {
                new BusinessInsightsCashPositionEstimateSummary
                {
                    Month = firstDay,
                    Amount = cash,
                    RecurringIncome = recurringIncome,
                    OutstandingInvoiceDue = invoices,
                    RecurringExpenses = recurringExpenses,
                    OutstandingBillsDue = bills,
                    NetCash = netCash
                }
            };
        }

        /// <summary>
        /// The transactions behind the cash position estimate, month by month: open invoices and
        /// bills by due date (overdue ones in the first month), and recurring transactions each time
        /// they fall due.
        /// </summary>
        public IEnumerable<IBusinessInsightsCashPositionEstimateDetailSummary> GetCashPositionEstimateDetail(bool isPayrollApplicable, DateTime firstDay, DateTime lastDay)
        {
            var rows = new List<IBusinessInsightsCashPositionEstimateDetailSummary>();
            // Adds a row for each open item due before lastDay; there is no lower bound, so every
            // overdue item sits under firstDay and the rest under the first of their due month.
            // BalanceDue goes to MoneyIn for sales and MoneyOut for purchases, with 0 on the other
            // side.
            Action<IEnumerable<IAgedTransactionItem>, string, bool> open = (transactions, category, moneyIn) => rows.AddRange(transactions
                .Where(t => t.BalanceDue != 0 && t.DueDate < lastDay)
                .Select(t => (IBusinessInsightsCashPositionEstimateDetailSummary)new BusinessInsightsCashPositionEstimateDetailSummary
                {
                    Month = t.DueDate < firstDay ? firstDay : new DateTime(t.DueDate.Year, t.DueDate.Month, 1),
                    Category = category,
                    Description = t.Number,
                    CardName = CardName(t.CardId),
                    DueDate = t.DueDate,
                    MoneyIn = moneyIn ? t.BalanceDue : 0,
                    MoneyOut = moneyIn ? 0 : t.BalanceDue
                }));
            open(Sales(), "OutstandingInvoiceDue", true);
            open(Purchases(), "OutstandingBillsDue", false);
            var schedules = new ScheduleService(_database);
            // Each occurrence is used as a tuple of description, template type, due date and
            // amount.
            foreach (var due in schedules.DueDates(firstDay, lastDay))
            {
                var moneyIn = due.Item2 == TemplateType.ReceiveMoneyAccountTransaction || due.Item2 == TemplateType.SaleInvoiceSubTransaction;
                // Only receive money, sale, spend money and purchase templates enter the forecast;
                // other kinds are skipped.
                if (!moneyIn && due.Item2 != TemplateType.SpendMoneyAccountTransaction && due.Item2 != TemplateType.PurchaseBillSubTransaction)
                {
                    continue;
                }
                rows.Add(new BusinessInsightsCashPositionEstimateDetailSummary
                {
                    Month = new DateTime(due.Item3.Year, due.Item3.Month, 1),
                    Category = moneyIn ? "RecurringIncome" : "RecurringExpenses",
                    Description = due.Item1,
                    DueDate = due.Item3,
                    MoneyIn = moneyIn ? due.Item4 : 0,
                    MoneyOut = moneyIn ? 0 : due.Item4
                });
            }
            // Open and recurring rows are merged into one list ordered by due date.
            return rows.OrderBy(r => r.DueDate).ToList();
        }

        public IEnumerable<IBusinessInsightsAccountsByTypeSummary> GetAccountsByType(AccountType accountType)
        {
            // DetailAccounts drops headers and, unless AllAccounts is asked, keeps only the one
            // account type.
            return DetailAccounts(accountType)
                .Select(a => (IBusinessInsightsAccountsByTypeSummary)new BusinessInsightsAccountsByTypeSummary { AccountId = a.Id, AccountNumber = a.Identifier, AccountName = a.Name, Balance = a.CurrentBalance })
                .ToList();
        }

        /// <summary>
        /// Zero when no detail account has the type.
        /// </summary>
        public decimal GetTotalAccountBalanceByType(AccountType accountType) => DetailAccounts(accountType).Sum(a => a.CurrentBalance);

        public IEnumerable<IBusinessInsightsAccountGraphByTypeSummary> GetAccountGraphByType(AccountType accountType)
        {
            // One entry per sub type present, with the sum of its accounts' balances; a sub type
            // with no account gives no entry.
            return DetailAccounts(accountType).GroupBy(a => a.SubType)
                .Select(g => (IBusinessInsightsAccountGraphByTypeSummary)new BusinessInsightsAccountGraphByTypeSummary { Type = g.Key, Balance = g.Sum(a => a.CurrentBalance) })
                .ToList();
        }

        public IEnumerable<IBusinessInsightsBankAccountCreditCardSummary> GetBankAccountCreditCard()
        {
            // Built from GetCashPosition, so it lists the same accounts with the same balances.
            return GetCashPosition().Select(c => (IBusinessInsightsBankAccountCreditCardSummary)new BusinessInsightsBankAccountCreditCardSummary { AccountId = c.AccountId, AccountName = c.AccountDescription, SubType = c.SubType, Balance = c.Balance }).ToList();
        }

        public decimal GetTotalAccountBalanceBySubType(SubAccountType subAccountType)
        {
            return _database.Table<Account>().Where(a => !a.IsHeader && a.SubType == subAccountType).Sum(a => a.CurrentBalance);
        }

        /// <summary>Each item sold since the date, by the item registers, with its profit as a percentage of its sales.</summary>
        public IEnumerable<IBusinessInsightsItemProfitMarginSummary> GetItemProfitMargin(DateTime startDate)
        {
            // Only registers of items in the Item table count, and this map also supplies each
            // name.
            var items = _database.Table<Item>().ToDictionary(i => i.Id, i => i.ItemName);
            // Registers are monthly and a month counts when its first day is on or after
            // startDate, so a start of 15 March leaves March out. Items with zero sales are
            // dropped before dividing: sales 200 and cost 150 give (200 - 150) / 200 * 100 =
            // 25.00.
            return _database.Table<ItemRegister>()
                .Where(r => items.ContainsKey(r.ItemId) && new DateTime(r.Year, r.Month, 1) >= startDate)
                .GroupBy(r => r.ItemId)
                .Select(g => new { Id = g.Key, Sales = g.Sum(r => r.SoldAmount), Cost = g.Sum(r => r.CostOfSales) })
                .Where(i => i.Sales != 0)
                .Select(i => (IBusinessInsightsItemProfitMarginSummary)new BusinessInsightsItemProfitMarginSummary { ItemId = i.Id, ItemName = items[i.Id], Sales = i.Sales, CostOfSales = i.Cost, ProfitMargin = Math.Round((i.Sales - i.Cost) / i.Sales * 100, 2) })
                .OrderByDescending(i => i.ProfitMargin)
                .ToList();
        }

        public IEnumerable<IBusinessInsightsTopCustomersSummary> GetTopCustomers(DateTime startDate, int numberPeriods)
        {
            // Customers are ranked by the total Amount of their sales dated within numberPeriods
            // months from startDate; CardName gives null when no card matches.
            return Top(Sales(), startDate, numberPeriods).Select(c => (IBusinessInsightsTopCustomersSummary)new BusinessInsightsTopCustomersSummary { CardId = c.Key, CardName = CardName(c.Key), Amount = c.Value }).ToList();
        }

        public IEnumerable<IBusinessInsightsTopSuppliersSummary> GetTopSuppliers(DateTime startDate, int numberPeriods)
        {
            return Top(Purchases(), startDate, numberPeriods).Select(c => (IBusinessInsightsTopSuppliersSummary)new BusinessInsightsTopSuppliersSummary { CardId = c.Key, CardName = CardName(c.Key), Amount = c.Value }).ToList();
        }

        /// <summary>The items most sold in the financial year by the item registers, ranked as asked.</summary>
        public IEnumerable<IBusinessInsightsTopSellingItemsSummary> GetTopSellingItems(DateTime startDate, SellingItemsDisplayOptions displayOptions, bool includesInactiveItems)
        {
            // One year from startDate, register months judged by their first day as in
            // GetItemProfitMargin.
            var end = startDate.AddYears(1);
            // Inactive items are left out unless asked for, and with them all their registers.
            var items = _database.Table<Item>().Where(i => includesInactiveItems || !i.IsInactive).ToDictionary(i => i.Id, i => i.ItemName);
            return _database.Table<ItemRegister>()
                .Where(r => items.ContainsKey(r.ItemId) && new DateTime(r.Year, r.Month, 1) >= startDate && new DateTime(r.Year, r.Month, 1) < end)
                .GroupBy(r => r.ItemId)
                .Select(g => (IBusinessInsightsTopSellingItemsSummary)new BusinessInsightsTopSellingItemsSummary
                {
                    ItemId = g.Key,
                    ItemName = items[g.Key],
                    Amount = displayOptions == SellingItemsDisplayOptions.Units ? g.Sum(r => r.SoldUnits)
                        : displayOptions == SellingItemsDisplayOptions.Profit ? g.Sum(r => r.SoldAmount - r.CostOfSales) : g.Sum(r => r.SoldAmount)
                })
                .Where(s => s.Amount > 0)
                .OrderByDescending(s => s.Amount)
                .Take(TopCount)
                .ToList();
        }

        public IEnumerable<IBusinessInsightsCustomersOwingSummary> GetCustomersOwing(DateTime today)
        {
            // One row per customer with anything owing, largest balance first; Overdue is the part
            // due before today's date.
            return Owing(Sales(), today).Select(c => (IBusinessInsightsCustomersOwingSummary)new BusinessInsightsCustomersOwingSummary { CardId = c.Item1, CardName = CardName(c.Item1), Amount = c.Item2, Overdue = c.Item3 }).ToList();
        }

        /// <summary>
        /// Adds BalanceDue over all sales, so a negative balance lowers the total.
        /// </summary>
        public decimal GetCustomerOwedAmountTotal() => Sales().Sum(s => s.BalanceDue);

        public IEnumerable<IBusinessInsightsSuppliersOwedSummary> GetSuppliersOwed(DateTime today)
        {
            return Owing(Purchases(), today).Select(c => (IBusinessInsightsSuppliersOwedSummary)new BusinessInsightsSuppliersOwedSummary { CardId = c.Item1, CardName = CardName(c.Item1), Amount = c.Item2, Overdue = c.Item3 }).ToList();
        }

        public decimal GetSuppliersOwedAmountTotal() => Purchases().Sum(p => p.BalanceDue);

        public IEnumerable<IBusinessInsightsCustomerSalesHistorySummary> GetCustomerSalesHistory(DateTime startDate)
        {
            return Monthly(Sales(), startDate).Select(m => (IBusinessInsightsCustomerSalesHistorySummary)new BusinessInsightsCustomerSalesHistorySummary { Month = m.Key, Amount = m.Value }).ToList();
        }

        public IEnumerable<IBusinessInsightsSupplierPurchaseHistorySummary> GetSupplierPurchaseHistory(DateTime startDate)
        {
            return Monthly(Purchases(), startDate).Select(m => (IBusinessInsightsSupplierPurchaseHistorySummary)new BusinessInsightsSupplierPurchaseHistorySummary { Month = m.Key, Amount = m.Value }).ToList();
        }

        /// <summary>Two rows: all that customers owe, and the part of it past its due date.</summary>
        public IEnumerable<IBusinessInsightsAgedReceivableSummary> GetAgedReceivables(ReceivablesAgingMethod method, string oweLabel, string overdueLabel, DateTime today)
        {
            // Dates alone are compared, so an invoice due today is not counted as overdue.
            var sales = Sales();
            return new List<IBusinessInsightsAgedReceivableSummary>
            {
                new BusinessInsightsAgedReceivableSummary { Description = oweLabel, Period = oweLabel, Amount = sales.Sum(s => s.BalanceDue) },
                new BusinessInsightsAgedReceivableSummary { Description = overdueLabel, Period = overdueLabel, Amount = sales.Where(s => s.DueDate.Date < today.Date).Sum(s => s.BalanceDue) }
            };
        }

        public IEnumerable<IBusinessInsightsAgedReceivableSummary> GetAgedReceivables(ReceivablesAgingMethod method, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime today)
        {
            // PastDue ages by terms in Aged, counting from due dates; any other method counts from
            // transaction dates.
            return Aged(Sales(), method == ReceivablesAgingMethod.PastDue, useDailyAgeing, daysInFirstAgePeriod, daysInSecondAgePeriod, daysInThirdAgePeriod, identifyAgeBy, today)
                .Select(p => (IBusinessInsightsAgedReceivableSummary)new BusinessInsightsAgedReceivableSummary { Description = p.Key, Period = p.Key, Amount = p.Value }).ToList();
        }

        public IEnumerable<IBusinessInsightsAgedReceivableByCustomerSummary> GetAgedReceivablesByCustomer(ReceivablesAgingMethod method, DateTime today)
        {
            return Owing(Sales(), today).Select(c => (IBusinessInsightsAgedReceivableByCustomerSummary)new BusinessInsightsAgedReceivableByCustomerSummary { CustomerDataRecordId = c.Item1, CustomerName = CardName(c.Item1), Amount = c.Item2, Overdue = c.Item3 }).ToList();
        }

        /// <summary>Two rows: all that is owed to suppliers, and the part of it past its due date.</summary>
        public IEnumerable<IBusinessInsightsAgedPayableSummary> GetAgedPayables(PayablesAgingMethod method, string oweLabel, string overdueLabel, DateTime today)
        {
            // As with receivables, an item due today is not overdue.
            var purchases = Purchases();
            return new List<IBusinessInsightsAgedPayableSummary>
            {
                new BusinessInsightsAgedPayableSummary { Description = oweLabel, Period = oweLabel, Amount = purchases.Sum(p => p.BalanceDue) },
                new BusinessInsightsAgedPayableSummary { Description = overdueLabel, Period = overdueLabel, Amount = purchases.Where(p => p.DueDate.Date < today.Date).Sum(p => p.BalanceDue) }
            };
        }

        public IEnumerable<IBusinessInsightsAgedPayableSummary> GetAgedPayables(PayablesAgingMethod method, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime today)
        {
            // PastDue ages by terms, counting from due dates; any other method counts from
            // transaction dates.
            return Aged(Purchases(), method == PayablesAgingMethod.PastDue, useDailyAgeing, daysInFirstAgePeriod, daysInSecondAgePeriod, daysInThirdAgePeriod, identifyAgeBy, today)
                .Select(p => (IBusinessInsightsAgedPayableSummary)new BusinessInsightsAgedPayableSummary { Description = p.Key, Period = p.Key, Amount = p.Value }).ToList();
        }

        public IEnumerable<IBusinessInsightsAgedPayableBySupplierSummary> GetAgedPayablesBySupplier(PayablesAgingMethod method, DateTime today)
        {
            return Owing(Purchases(), today).Select(c => (IBusinessInsightsAgedPayableBySupplierSummary)new BusinessInsightsAgedPayableBySupplierSummary { SupplierDataRecordId = c.Item1, SupplierName = CardName(c.Item1), Amount = c.Item2, Overdue = c.Item3 }).ToList();
        }

        /// <summary>Income, expenses and profit of each month of the financial year.</summary>
        public IEnumerable<IBusinessInsightsCumulativePLCollection> GetIncomeExpensesGraph(DateTime startDate)
        {
            // The same twelve points as the cumulative graph, but each month counts only its own
            // lines.
            return new[] { ProfitAndLoss(startDate, false) };
        }

        /// <summary>Income, expenses and profit of the financial year to the end of each month.</summary>
        public IEnumerable<IBusinessInsightsCumulativePLCollection> GetCumulativeIncomeExpensesProfitGraph(DateTime startDate)
        {
            return new[] { ProfitAndLoss(startDate, true) };
        }

        public IEnumerable<IBusinessInsightsCurrentMonthProfitabilityCollection> GetCurrentMonthProfitabilityGraph(DateTime currentDate)
        {
            // The calendar month of currentDate, from its first day up to the next month's first
            // day; profit is income less expenses.
            var start = new DateTime(currentDate.Year, currentDate.Month, 1);
            var lines = IncomeExpenseLines(start, start.AddMonths(1));
            var income = lines.Where(l => l.Item1).Sum(l => l.Item3);
            var expenses = lines.Where(l => !l.Item1).Sum(l => l.Item3);
            return new[]
            {
                new BusinessInsightsCurrentMonthProfitabilityCollection
                {
                    Actual = new List<IBusinessInsightsCurrentMonthProfitabilitySummary>
                    {
                        new BusinessInsightsCurrentMonthProfitabilitySummary { Description = "Income", Amount = income },
                        new BusinessInsightsCurrentMonthProfitabilitySummary { Description = "Expenses", Amount = expenses },
                        new BusinessInsightsCurrentMonthProfitabilitySummary { Description = "Profit", Amount = income - expenses }
                    }
                }
            };
        }

        /// <summary>The expense accounts (and cost of sales ones when asked) most spent on in the financial year.</summary>
        public IEnumerable<IBusinessInsightsTopSpendingCollection> GetTopSpendingGraph(DateTime startDate, bool includesCostOfSales)
        {
            // Accounts keyed by id for the type check and the names.
            var accounts = _database.Table<Account>().ToDictionary(a => a.Id);
            // Keeps expense-side lines only, cost of sales ones only when asked; accounts whose
            // total is zero or below are dropped before the ten largest are taken.
            var spending = IncomeExpenseLines(startDate, startDate.AddYears(1))
                .Where(l => !l.Item1 && (includesCostOfSales || accounts[l.Item2].AccountType != AccountType.CostOfSales))
                .GroupBy(l => l.Item2)
                .Select(g => (IBusinessInsightsTopSpendingSummary)new BusinessInsightsTopSpendingSummary { AccountId = g.Key, AccountName = accounts[g.Key].Name, Amount = g.Sum(l => l.Item3) })
                .Where(s => s.Amount > 0)
                .OrderByDescending(s => s.Amount)
                .Take(TopCount)
                .ToList();
            return new[] { new BusinessInsightsTopSpendingCollection { Actual = spending } };
        }

        /// <summary>
        /// What open invoices (by due date, overdue ones this month) and open orders (by date) will
        /// bring in over the next twelve months, cumulated month by month.
        /// </summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesForecastCollection> GetSalesForecast(DateTime fromDate)
        {
            // Orders count by their own date and invoices by their due date, each only while
            // something is still owing.
            var orders = _database.FindAll<ISaleOrder>().OfType<IAgedTransactionItem>().Where(o => o.BalanceDue != 0).ToList();
            var invoices = Sales().Where(s => s.BalanceDue != 0).ToList();
            return new[]
            {
                new BusinessInsightsCumulativeSalesForecastCollection
                {
                    // Each point totals everything before the next month's start, so the series is
                    // cumulative and an order dated before fromDate is already in the first point.
                    Order = Cumulative(fromDate, 12, end => orders.Where(o => o.Date < end).Sum(o => o.BalanceDue)),
                    Invoice = Cumulative(fromDate, 12, end => invoices.Where(i => i.DueDate < end).Sum(i => i.BalanceDue))
                }
            };
        }

        /// <summary>Sales of the twelve months to the end of this one, cumulated month by month; no budgets are kept.</summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesVSBudgetCollection> GetSalesVSBudget(DateTime fromDate)
        {
            // Twelve months ending with fromDate's month: from 15 Dec the points fall on 15 Jan
            // through 15 Dec, each totalling sales from 15 Jan up to the same day a month after
            // the point.
            var start = fromDate.AddMonths(-11);
            var sales = Sales().Where(s => s.Date >= start).ToList();
            return new[] { new BusinessInsightsCumulativeSalesVSBudgetCollection { Actual = Cumulative(start, 12, end => sales.Where(s => s.Date < end).Sum(s => s.Amount)) } };
        }

        /// <summary>Open sale orders and quotes: their total, or how many there are.</summary>
        public IEnumerable<IBusinessInsightsPendingSalesSummary> GetPendingSales(PendingSalesDisplayOptions displayOptions, string orderLabel, string quoteLabel)
        {
            var orders = _database.FindAll<ISaleOrder>().OfType<IAgedTransactionItem>().ToList();
            var quotes = _database.FindAll<ISaleQuote>().OfType<IAgedTransactionItem>().ToList();
            // Count mode reports how many orders or quotes there are as the amount; otherwise
            // their Amounts are summed.
            return new List<IBusinessInsightsPendingSalesSummary>
            {
                new BusinessInsightsPendingSalesSummary { Description = orderLabel, Amount = displayOptions == PendingSalesDisplayOptions.Count ? orders.Count : orders.Sum(o => o.Amount) },
                new BusinessInsightsPendingSalesSummary { Description = quoteLabel, Amount = displayOptions == PendingSalesDisplayOptions.Count ? quotes.Count : quotes.Sum(q => q.Amount) }
            };
        }

        /// <summary>Sales month by month, from the conversion month (or a year back) to this month.</summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesActivitiesCollection> GetMonthlySales(DateTime convertDate, DateTime fromDate)
        {
            // The later of eleven months before fromDate and the first of the conversion month,
            // compared by ticks; a file converted three months ago shows just those months.
            var start = new DateTime(Math.Max(fromDate.AddMonths(-11).Ticks, new DateTime(convertDate.Year, convertDate.Month, 1).Ticks));
            var sales = Sales();
            // PerMonth moves the start to the first of its month and runs through fromDate's
            // month.
            return new[] { new BusinessInsightsCumulativeSalesActivitiesCollection { Invoice = PerMonth(start, fromDate, sales, t => t.Amount) } };
        }

        /// <summary>
        /// Quotes, orders, invoices and credit notes (sales of negative amount) of the twelve months
        /// to this one: their totals or their number, of all or only of those still open.
        /// </summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesActivitiesCollection> GetSalesActivities(SalesActivitiesDisplayOptions displayOptions, bool showOpenSalesOnly, DateTime fromDate)
        {
            var start = fromDate.AddMonths(-11);
            // Count mode counts each transaction as 1; otherwise absolute amounts are used, so
            // credit notes show as positive totals.
            Func<IAgedTransactionItem, decimal> value = t => displayOptions == SalesActivitiesDisplayOptions.Count ? 1 : Math.Abs(t.Amount);
            // The open-only filter applies to invoices and credit notes here, not to quotes or
            // orders.
            var sales = Sales().Where(s => !showOpenSalesOnly || s.BalanceDue != 0).ToList();
            return new[]
            {
                new BusinessInsightsCumulativeSalesActivitiesCollection
                {
                    Quote = PerMonth(start, fromDate, _database.FindAll<ISaleQuote>().OfType<IAgedTransactionItem>(), value),
                    Order = PerMonth(start, fromDate, _database.FindAll<ISaleOrder>().OfType<IAgedTransactionItem>(), value),
                    Invoice = PerMonth(start, fromDate, sales.Where(s => s.Amount >= 0), value),
                    CreditNote = PerMonth(start, fromDate, sales.Where(s => s.Amount < 0), value)
                }
            };
        }

        /// <summary>
        /// The account's balance today, then the open sales (money in) and purchases (money out)
        /// falling due within the days to look ahead, overdue ones today.
        /// </summary>
        public IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> GetWorksheet(int accountId, int daysToLookAhead, DateTime fromDate)
        {
            // An unknown account gives a null description and 0 cash rather than failing.
            var account = _database.Table<Account>().FirstOrDefault(a => a.Id == accountId);
            // Inclusive end: from 10 May with 7 days, items due up to and including 17 May are
            // listed.
            var until = fromDate.Date.AddDays(daysToLookAhead);
            var rows = new List<IBusinessInsightsCashFlowWorksheetSummary>
            {
                new BusinessInsightsCashFlowWorksheetSummary { DueDate = fromDate.Date, Description = account?.Name, CashAvailable = account?.CurrentBalance ?? 0 }
            };
            // Overdue items are moved to fromDate; the unused side is null rather than 0.
            Func<IAgedTransactionItem, bool, IBusinessInsightsCashFlowWorksheetSummary> row = (t, moneyIn) => new BusinessInsightsCashFlowWorksheetSummary
            {
                DueDate = t.DueDate.Date < fromDate.Date ? fromDate.Date : t.DueDate.Date,
                Description = t.Number,
                CardName = CardName(t.CardId),
                MoneyIn = moneyIn ? t.BalanceDue : (decimal?)null,
                MoneyOut = moneyIn ? (decimal?)null : t.BalanceDue
            };
            rows.AddRange(Sales().Where(t => t.BalanceDue != 0 && t.DueDate.Date <= until).Select(t => row(t, true)));
            rows.AddRange(Purchases().Where(t => t.BalanceDue != 0 && t.DueDate.Date <= until).Select(t => row(t, false)));
            // Unsorted: the balance row first, then sales, then purchases in the order read.
            return rows;
        }

        /// <summary>
        /// One point per calendar month from the first of start's month while on or before end,
        /// each summing value over transactions dated in that month; the list is built once so the
        /// source is read a single time.
        /// </summary>
        private static List<IBusinessInsightsCumulativeSalesSummary> PerMonth(DateTime start, DateTime end, IEnumerable<IAgedTransactionItem> transactions, Func<IAgedTransactionItem, decimal> value)
        {
            var list = transactions.ToList();
            var months = new List<IBusinessInsightsCumulativeSalesSummary>();
            for (var month = new DateTime(start.Year, start.Month, 1); month <= end; month = month.AddMonths(1))
            {
                var next = month.AddMonths(1);
                months.Add(new BusinessInsightsCumulativeSalesSummary { Month = month, Amount = list.Where(t => t.Date >= month && t.Date < next).Sum(value) });
            }
            return months;
        }

        /// <summary>
        /// Points at start and each month after it; each amount is what totalBefore gives for the
        /// next month's start, and the callers' filters make the series cumulative.
        /// </summary>
        private static List<IBusinessInsightsCumulativeSalesSummary> Cumulative(DateTime start, int months, Func<DateTime, decimal> totalBefore)
        {
            return Enumerable.Range(0, months).Select(i => start.AddMonths(i))
                .Select(m => (IBusinessInsightsCumulativeSalesSummary)new BusinessInsightsCumulativeSalesSummary { Month = m, Amount = totalBefore(m.AddMonths(1)) })
                .ToList();
        }

        private IEnumerable<Account> DetailAccounts(AccountType accountType)
        {
            return _database.Table<Account>().Where(a => !a.IsHeader && (accountType == AccountType.AllAccounts || a.AccountType == accountType));
        }

        /// <summary>
        /// Only events that also implement IAgedTransactionItem are kept; each call reads the
        /// database into a new list.
        /// </summary>
        private List<IAgedTransactionItem> Sales() => _database.FindAll<ISaleEvent>().OfType<IAgedTransactionItem>().ToList();

        private List<IAgedTransactionItem> Purchases() => _database.FindAll<IPurchaseEvent>().OfType<IAgedTransactionItem>().ToList();

        /// <summary>
        /// Null when no card has the id.
        /// </summary>
        private string CardName(int cardId) => _database.Table<Card>().FirstOrDefault(c => c.Id == cardId)?.Name;

        private static IEnumerable<KeyValuePair<int, decimal>> Top(IEnumerable<IAgedTransactionItem> transactions, DateTime startDate, int numberPeriods)
        {
            // Sums Amount per card over numberPeriods months from startDate, largest first, ten at
            // most; the query runs when the caller enumerates it.
            var end = startDate.AddMonths(numberPeriods);
            return transactions.Where(t => t.Date >= startDate && t.Date < end)
                .GroupBy(t => t.CardId)
                .Select(g => new KeyValuePair<int, decimal>(g.Key, g.Sum(t => t.Amount)))
                .OrderByDescending(c => c.Value)
                .Take(TopCount);
        }

        /// <summary>Each card with money owing: the balance and the part past its due date, largest first.</summary>
        private static IEnumerable<Tuple<int, decimal, decimal>> Owing(IEnumerable<IAgedTransactionItem> transactions, DateTime today)
        {
            // Settled items are dropped before grouping, so a card whose open balances net to zero
            // still gets a row.
            return transactions.Where(t => t.BalanceDue != 0)
                .GroupBy(t => t.CardId)
                .Select(g => Tuple.Create(g.Key, g.Sum(t => t.BalanceDue), g.Where(t => t.DueDate.Date < today.Date).Sum(t => t.BalanceDue)))
                .OrderByDescending(c => c.Item2);
        }

        private static IEnumerable<KeyValuePair<DateTime, decimal>> Monthly(IEnumerable<IAgedTransactionItem> transactions, DateTime startDate)
        {
            var list = transactions.ToList();
            // Twelve windows from startDate, each to the same day a month later, summing Amount; a
            // window with no transactions gives 0.
            return Enumerable.Range(0, 12).Select(i => startDate.AddMonths(i))
                .Select(m => new KeyValuePair<DateTime, decimal>(m, list.Where(t => t.Date >= m && t.Date < m.AddMonths(1)).Sum(t => t.Amount)));
        }

        /// <summary>
        /// What is owing in each of four ageing periods. By terms the first period is what is not yet
        /// due and the rest count from the due date; otherwise all count from the transaction date.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, decimal>> Aged(IEnumerable<IAgedTransactionItem> transactions, bool byTerms, bool daily, int first, int second, int third, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime today)
        {
            // With limits 30, 60 and 90, daily labels by date read 0-30, 31-60, 61-90 and Over 90
            // days.
            var labels = byTerms
                ? (daily ? new[] { "Not due", "1-" + first + " days", (first + 1) + "-" + second + " days", "Over " + second + " days" } : new[] { "Not due", "1 month", "2 months", "3+ months" })
                : (daily ? new[] { "0-" + first + " days", (first + 1) + "-" + second + " days", (second + 1) + "-" + third + " days", "Over " + third + " days" } : new[] { "Current", "1 month", "2 months", "3+ months" });
            var totals = new decimal[4];
            foreach (var t in transactions.Where(t => t.BalanceDue != 0))
            {
                // Age counts from the due date by terms and from the transaction date otherwise,
                // dates only.
                var from = (byTerms ? t.DueDate : t.Date).Date;
                int period;
                // By terms, anything not yet past due goes in the first period whatever the mode.
                if (byTerms && from >= today.Date)
                {
                    period = 0;
                }
                else if (daily)
                {
                    var days = (today.Date - from).Days;
                    // Daily by terms, 1 to first days overdue is period 1, up to second period 2,
                    // beyond that 3. By date with limits 30, 60 and 90, an item 45 days old falls
                    // in period 1, labelled 31-60 days.
                    period = byTerms ? (days <= first ? 1 : days <= second ? 2 : 3) : (days <= first ? 0 : days <= second ? 1 : days <= third ? 2 : 3);
                }
                else
                {
                    // Month mode counts calendar month changes: dated 28 Jan and aged on 3 Mar
                    // gives 2. Otherwise it counts how many of the next three monthly
                    // anniversaries have passed: the same dates give 1, as 28 Feb has passed and
                    // 28 Mar has not.
                    var months = identifyAgeBy == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month
                        ? (today.Year * 12 + today.Month) - (from.Year * 12 + from.Month)
                        : Enumerable.Range(1, 3).Count(m => from.AddMonths(m) <= today);
                    // By terms the count is raised to at least 1, since period 0 holds only what
                    // is not yet due; every count is capped at 3, the last period.
                    period = Math.Min(Math.Max(months, byTerms ? 1 : 0), 3);
                }
                totals[period] += t.BalanceDue;
            }
            // Always four rows in label order, zero where nothing falls.
            return labels.Select((label, i) => new KeyValuePair<string, decimal>(label, totals[i]));
        }

        /// <summary>
        /// The lines posted to income and expense accounts in the range: whether income, the account,
        /// and the amount (credits raise income, debits raise expenses).
        /// </summary>
        private List<Tuple<bool, int, decimal, DateTime>> IncomeExpenseLines(DateTime from, DateTime to)
        {
            // Lines of accounts missing from the table are dropped. An income line credited 500
            // gives 500, and an expense line credited 80 gives -80.
            var accounts = _database.Table<Account>().ToDictionary(a => a.Id, a => a.AccountType);
            return new PresentationFindTransactionService(_database).PostedLines()
                .Where(l => l.Date >= from && l.Date < to && accounts.ContainsKey(l.AccountId))
                .Select(l => new { Line = l, Type = accounts[l.AccountId] })
                .Where(x => IsIncome(x.Type) || IsExpense(x.Type))
                .Select(x => Tuple.Create(IsIncome(x.Type), x.Line.AccountId, IsIncome(x.Type) ? x.Line.Credit - x.Line.Debit : x.Line.Debit - x.Line.Credit, x.Line.Date))
                .ToList();
        }

        private BusinessInsightsCumulativePLCollection ProfitAndLoss(DateTime startDate, bool cumulative)
        {
            // Twelve points from startDate, keeping its day of month, over lines of that year.
            var lines = IncomeExpenseLines(startDate, startDate.AddYears(1));
            var months = Enumerable.Range(0, 12).Select(i => startDate.AddMonths(i)).ToList();
            // Sums one side's lines dated before the next month's start; the cumulative form keeps
            // all lines from startDate, the monthly form only those on or after the month's start.
            // Profit is income minus expenses at the same point.
            Func<bool, DateTime, decimal> total = (income, month) => lines
                .Where(l => l.Item1 == income && l.Item4 < month.AddMonths(1) && (cumulative || l.Item4 >= month))
                .Sum(l => l.Item3);
            return new BusinessInsightsCumulativePLCollection
            {
                Income = months.Select(m => (IBusinessInsightsCumulativePLSummary)new BusinessInsightsCumulativePLSummary { Month = m, Amount = total(true, m) }).ToList(),
                Expenses = months.Select(m => (IBusinessInsightsCumulativePLSummary)new BusinessInsightsCumulativePLSummary { Month = m, Amount = total(false, m) }).ToList(),
                Profit = months.Select(m => (IBusinessInsightsCumulativePLSummary)new BusinessInsightsCumulativePLSummary { Month = m, Amount = total(true, m) - total(false, m) }).ToList()
            };
        }

        /// <summary>
        /// Revenue and other income are income; cost of sales, expense and other expense are
        /// expenses; other account types are left out of IncomeExpenseLines.
        /// </summary>
        private static bool IsIncome(AccountType type) => type == AccountType.Revenue || type == AccountType.OtherIncome;

        private static bool IsExpense(AccountType type) => type == AccountType.CostOfSales || type == AccountType.Expense || type == AccountType.OtherExpense;
    }
}
