/*
 * Settable GST return options: the last reporting date, whether a 13th period is included, the
 * reporting frequency and the accounting basis.
 */
using System;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>How the business files its GST returns.</summary>
    public interface INZGSTReturnOptions
    {
        DateTime LastReportingDate { get; set; }
        bool Is13PeriodIncluded { get; set; }
        NZGSTReportingPeriod ReportingFrequency { get; set; }
        NZGSTAccountingBasis ReportingBasis { get; set; }
    }
}
