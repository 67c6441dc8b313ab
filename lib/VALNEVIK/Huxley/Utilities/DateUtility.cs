using System;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Dates as the user's computer sees them.</summary>
    public static class DateUtility
    {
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
