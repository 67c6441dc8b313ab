using System;

namespace AR.Common.Utility
{
    public static class DateUtility
    {
        /// <summary>The payroll year a date falls in: from 1 July to 30 June, named by the year it ends in.</summary>
        public static int GetPayrollYear(DateTime date)
        {
            return date.Month >= 7 ? date.Year + 1 : date.Year;
        }
    }
}
