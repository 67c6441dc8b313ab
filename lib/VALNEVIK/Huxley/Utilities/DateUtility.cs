using System;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Dates as the user's computer sees them.</summary>
    public static class DateUtility
    {
        /// <summary>The payroll year a date falls in: from 1 July to 30 June, named by the year it ends in.</summary>
        public static int GetPayrollYear(DateTime date) => AR.Common.Utility.DateUtility.GetPayrollYear(date);

        /// <summary>The last day of a payroll year: 30 June of the year it is named by.</summary>
        public static DateTime PayrollYearEndDate(int payrollYear) => new DateTime(payrollYear, 6, 30);

        /// <summary>The last moment of the date's day.</summary>
        public static DateTime GetEndOfDay(this DateTime date)
        {
            return date.Date == DateTime.MaxValue.Date ? DateTime.MaxValue : date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime? GetEndOfDay(this DateTime? date)
        {
            return date?.GetEndOfDay();
        }

        public static DateTime GetFirstDayOfThisMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>The last day of that month.</summary>
        public static DateTime GetMonthEndDay(int year, int month)
        {
            return new DateTime(year, month, DateTime.DaysInMonth(year, month));
        }

        /// <summary>The last day of the date's month; at its last second when endOfDay.</summary>
        public static DateTime GetMonthEnd(DateTime date, bool endOfDay)
        {
            var monthEnd = GetMonthEndDay(date.Year, date.Month);
            return endOfDay ? monthEnd.AddDays(1).AddSeconds(-1) : monthEnd;
        }

        public static DateTime GetLastDayOfThisMonth(this DateTime date)
        {
            return GetMonthEndDay(date.Year, date.Month);
        }

        /// <summary>The first day of the financial year that ends in the given year's last month.</summary>
        public static DateTime GetStartOfFinancialYear(int financialYear, int lastMonth)
        {
            return new DateTime(lastMonth == 12 ? financialYear : financialYear - 1, lastMonth % 12 + 1, 1);
        }

        /// <summary>
        /// The financial year (named by the year it ends in) and period (1 for the month after the
        /// last month, up to 12; 13 when asked for) of a date; with no date, the current year.
        /// </summary>
        public static void GetFinancialYearAndPeriod(DateTime? date, bool isPeriod13, int lastFiscalMonth, int currentFiscalYear, out int financialYear, out int period)
        {
            if (!date.HasValue)
            {
                financialYear = currentFiscalYear;
                period = isPeriod13 ? 13 : 0;
                return;
            }
            financialYear = date.Value.Month > lastFiscalMonth ? date.Value.Year + 1 : date.Value.Year;
            period = isPeriod13 ? 13 : (date.Value.Month - lastFiscalMonth + 11) % 12 + 1;
        }

        /// <summary>A span of the given number of days before now, for time that has run out.</summary>
        public static TimeSpan GetNegativeTimeSpan(int days)
        {
            return TimeSpan.FromDays(-days);
        }

        public static DateTime NowForClient()
        {
            return DateTime.Now;
        }

        public static DateTime NowForServices()
        {
            return DateTime.Now;
        }

        /// <summary>The last moment of the date's day, so a filter up to the date takes in the whole day.</summary>
        public static DateTime? SetTimeForDateToFilter(this DateTime? date)
        {
            return date?.GetEndOfDay();
        }

        /// <summary>The same moment marked as of the given kind (local, universal or unspecified).</summary>
        public static DateTime ToKind(this DateTime date, DateTimeKind kind)
        {
            return DateTime.SpecifyKind(date, kind);
        }

        public static DateTime? ToKind(this DateTime? date, DateTimeKind kind)
        {
            return date?.ToKind(kind);
        }

        /// <summary>Whether the date falls in the financial year that ends in the given month of the given year.</summary>
        public static bool IsInFinancialYear(DateTime date, int year, int lastFiscalMonth)
        {
            var end = new DateTime(year, lastFiscalMonth, 1).AddMonths(1);
            return date >= end.AddYears(-1) && date < end;
        }

        public static Func<DateTime> TodayForClient = () => DateTime.Today;

        public static DateTime OneWeekFromTodayForClient()
        {
            return TodayForClient().AddDays(7);
        }

        /// <summary>The first day of the week holding the date, for weeks starting on the given day.</summary>
        public static DateTime GetStartOfWeek(DateTime date, DayOfWeek weekStarts)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek - (int)weekStarts + 7) % 7));
        }

        /// <summary>The last day of the week that starts on the given date.</summary>
        public static DateTime GetEndOfWeek(DateTime startOfWeek)
        {
            return startOfWeek.Date.AddDays(6);
        }
    }
}