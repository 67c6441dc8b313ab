/*
 * Builds the column captions for four ageing buckets, taking as inputs the ageing method, the
 * company's ageing preferences and an as-of date. Each caption method checks in turn for daily
 * ageing (day ranges from the configured period lengths), month-named ageing (abbreviated month
 * names counted back from the as-of date) and a plain month count. Under the term method, period 1
 * is "Current", and every later bucket shows the range that the next-earlier bucket shows without
 * it. One shared instance is handed out through Instance.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using System;
using System.Globalization;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    internal class AgeingPeriodHelper : IAgeingPeriodHelper
    {
        /// <summary>
        /// This holds the shared instance, which is created on the first read of Instance. The
        /// protected constructor stops outside code from creating others, though subclasses still
        /// can.
        /// </summary>
        private static IAgeingPeriodHelper _instance;

        public static IAgeingPeriodHelper Instance
        {
            get
            {
                return _instance ?? (_instance = new AgeingPeriodHelper());
            }
        }

        protected AgeingPeriodHelper()
        {
        }

        /// <summary>
        /// Get the Ageing Period 1 Caption.
        /// </summary>
        public string GetAgeingPeriod1Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate)
        {
            // The term method returns "Current" before any preference is checked, so period 1
            // ignores daily and monthly settings in that case.
            if (isTermMethod)
            {
                return "Current";
            }

            if (companyPreferences.UseDailyAgeing)
            {
                int daysInPeriod = companyPreferences.DaysInFirstAgePeriod;
                // Example: with DaysInFirstAgePeriod 30 the caption is "0-30".
                return string.Format("{0}-{1}", 0, daysInPeriod);
            }

            if (companyPreferences.IdentifyAgeByMonthNumber == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month)
            {
                // A DateTimeFormatInfo built with its parameterless constructor is
                // culture-independent, so the names are invariant English abbreviations; an as-of
                // date in March gives "Mar".
                var dateTimeFormat = new DateTimeFormatInfo();
                return dateTimeFormat.GetAbbreviatedMonthName(asOfDate.Month);
            }

            return "1 Month";
        }

        /// <summary>
        /// Get the Ageing Period 2 Caption.
        /// </summary>
        public string GetAgeingPeriod2Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate)
        {
            if (companyPreferences.UseDailyAgeing)
            {
                // With period lengths 30, 60 and 90, the term method gives "1-30" here and the
                // non-term method gives "31-60".
                if (isTermMethod)
                {
                    return string.Format("{0}-{1}", 1, companyPreferences.DaysInFirstAgePeriod);
                }

                return string.Format("{0}-{1}", companyPreferences.DaysInFirstAgePeriod + 1, companyPreferences.DaysInSecondAgePeriod);
            }

            if (companyPreferences.IdentifyAgeByMonthNumber == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month)
            {
                var dateTimeFormat = new DateTimeFormatInfo();
                // This is one month before the as-of date; for a January date AddMonths rolls back
                // to December, giving "Dec".
                return dateTimeFormat.GetAbbreviatedMonthName(asOfDate.AddMonths(-1).Month);
            }

            // The term method lowers each count by one because period 1 already covers the current
            // items.
            if (isTermMethod)
            {
                return "1 Month";
            }

            return "2 Months";
        }

        /// <summary>
        /// Get the Ageing Period 3 Caption.
        /// </summary>
        public string GetAgeingPeriod3Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate)
        {
            if (companyPreferences.UseDailyAgeing)
            {
                // With lengths 30, 60 and 90, the term method gives "31-60" and the non-term
                // method gives "61-90".
                if (isTermMethod)
                {
                    return string.Format("{0}-{1}", companyPreferences.DaysInFirstAgePeriod + 1, companyPreferences.DaysInSecondAgePeriod);
                }

                return string.Format("{0}-{1}", companyPreferences.DaysInSecondAgePeriod + 1, companyPreferences.DaysInThirdAgePeriod);
            }

            if (companyPreferences.IdentifyAgeByMonthNumber == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month)
            {
                var dateTimeFormat = new DateTimeFormatInfo();
                // This is two months back, so a March as-of date gives "Jan".
                return dateTimeFormat.GetAbbreviatedMonthName(asOfDate.AddMonths(-2).Month);
            }

            if (isTermMethod)
            {
                return "2 Months";
            }

            return "3 Months";
        }

        /// <summary>
        /// Get the Ageing Period 4 Caption.
        /// </summary>
        public string GetAgeingPeriod4Caption(bool isTermMethod, IUICompanyPreferences companyPreferences, DateTime asOfDate)
        {
            if (companyPreferences.UseDailyAgeing)
            {
                // The last bucket is open-ended from the previous bound: with lengths 60 and 90,
                // the term method gives "60+" and the non-term method gives "90+".
                if (isTermMethod)
                {
                    return string.Format("{0}+", companyPreferences.DaysInSecondAgePeriod);
                }

                return string.Format("{0}+", companyPreferences.DaysInThirdAgePeriod);
            }

            if (companyPreferences.IdentifyAgeByMonthNumber == PreferencesIdentifyMonthlyAgeingPeriodsBy.Month)
            {
                var dateTimeFormat = new DateTimeFormatInfo();
                // This uses the same month as period 3, prefixed with "Pre-", so a March as-of
                // date gives "Pre-Jan".
                return string.Format("Pre-{0}", dateTimeFormat.GetAbbreviatedMonthName(asOfDate.AddMonths(-2).Month));
            }

            if (isTermMethod)
            {
                return "2+ Months";
            }

            return "3+ Months";
        }
    }
}
