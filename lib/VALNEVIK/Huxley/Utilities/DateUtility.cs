using System;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Dates as the user's computer sees them.</summary>
    public static class DateUtility
    {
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

        public static DateTime GetLastDayOfThisMonth(DateTime date)
        {
            return GetFirstDayOfThisMonth(date).AddMonths(1).AddDays(-1);
        }

        /// <summary>The first day of the financial year that ends in the given year's last month.</summary>
        public static DateTime GetStartOfFinancialYear(int financialYear, int lastMonth)
        {
            return new DateTime(lastMonth == 12 ? financialYear : financialYear - 1, lastMonth % 12 + 1, 1);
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

        public static Func<DateTime> TodayForClient = () => DateTime.Today;
    }
}
