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

        public static DateTime GetFirstDayOfThisMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime NowForServices()
        {
            return DateTime.Now;
        }

        public static DateTime NowForClient()
        {
            return DateTime.Now;
        }

        public static DateTime TodayForClient()
        {
            return DateTime.Today;
        }
    }
}
