/*
 * Sums a card's open transactions into four ageing periods and keeps the result in AgedAnalysis,
 * which the caller reads after LoadCardAnalysis. Each transaction with a balance due is placed by
 * its due date under the terms method, or by its own date otherwise. Age is counted either in days
 * against the preference limits, or in calendar or whole months. AgedAnalysis is null until the
 * first load, and each later load replaces it.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Ages a card's open sales or purchases into the four periods the preferences set.</summary>
    public class AgedTransactionsAnalysisContainerService : IAgedTransactionsAnalysisContainerService
    {
        private readonly CompanyFileDatabase _database;

        public AgedTransactionsAnalysisContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IAgedAnalysis AgedAnalysis { get; private set; }

        /// <summary>
        /// By terms, period 1 is what is not yet due and the others count from the due date; otherwise
        /// all periods count from the transaction date. Days or months as the preferences say.
        /// </summary>
        public void LoadCardAnalysis(int cardId, bool isTermMethod, bool useDailyAgeing, int daysInFirstAgePeriod, int daysInSecondAgePeriod, int daysInThirdAgePeriod, PreferencesIdentifyMonthlyAgeingPeriodsBy identifyAgeBy, DateTime asOfDate)
        {
            // Only the date part is used, so the time of day in asOfDate never shifts a period.
            var today = asOfDate.Date;
            var transactions = _database.FindAll<IAgedTransactionItem>()
                .Where(t => t.CardId == cardId && t.BalanceDue != 0)
                .OrderBy(t => t.Date)
                .Select(t => _database.Copy(t))
                .ToList();
            var totals = new decimal[4];
            foreach (var transaction in transactions)
            {
                int period;
                if (isTermMethod)
                {
                    var due = transaction.DueDate.Date;
                    if (due >= today)
                    {
                        // Under terms, anything not yet overdue is period 1, including a
                        // transaction due today.
                        period = 1;
                    }
                    else if (useDailyAgeing)
                    {
                        var daysOverdue = (today - due).Days;
                        // Days overdue fill periods 2 to 4 against the first and second limits.
                        // With limits of 30 and 60, a transaction 45 days overdue lands in period
                        // 3.
                        period = daysOverdue <= daysInFirstAgePeriod ? 2 : daysOverdue <= daysInSecondAgePeriod ? 3 : 4;
                    }
                    else
                    {
                        // Overdue transactions count at least one month. For a due date of 15
                        // March and an as-of date of 2 April, calendar months give 1, and whole
                        // months give 0 + 1. Both map to period 2.
                        var months = identifyAgeBy == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month ? Math.Max(CalendarMonthsBetween(due, today), 1) : WholeMonthsBetween(due, today) + 1;
                        period = Math.Min(months, 3) + 1;
                    }
                }
                else
                {
                    var date = transaction.Date.Date;
                    if (useDailyAgeing)
                    {
                        var age = (today - date).Days;
                        // An age from 0 up to the first limit is period 1. A date after asOfDate
                        // has a negative age and also lands in period 1.
                        period = age <= daysInFirstAgePeriod ? 1 : age <= daysInSecondAgePeriod ? 2 : age <= daysInThirdAgePeriod ? 3 : 4;
                    }
                    else
                    {
                        var months = identifyAgeBy == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month ? CalendarMonthsBetween(date, today) : WholeMonthsBetween(date, today);
                        // Months are held between 0 and 3, so a future date is period 1 and
                        // anything three or more months old is period 4.
                        period = Math.Min(Math.Max(months, 0), 3) + 1;
                    }
                }
                totals[period - 1] += transaction.BalanceDue;
            }
            AgedAnalysis = new AgedAnalysis
            {
                Period1Total = totals[0],
                Period2Total = totals[1],
                Period3Total = totals[2],
                Period4Total = totals[3],
                Transactions = transactions
            };
        }

        private static int CalendarMonthsBetween(DateTime from, DateTime to)
        {
            // The day of the month is ignored: 31 January to 1 February counts as 1 month.
            return (to.Year * 12 + to.Month) - (from.Year * 12 + from.Month);
        }

        private static int WholeMonthsBetween(DateTime from, DateTime to)
        {
            var months = 0;
            // Counting stops at 3 because both callers cap the months at 3. AddMonths clamps to
            // the end of the month, so one month after 31 January is 28 or 29 February.
            while (months < 3 && from.AddMonths(months + 1) <= to)
            {
                months++;
            }
            return months;
        }
    }
}
