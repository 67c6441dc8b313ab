/*
 * Options for a GST return: the last reporting date, whether period 13 is included, the reporting
 * frequency and the accounting basis.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class NZGSTReturnOptions : INZGSTReturnOptions
    {
        public DateTime LastReportingDate { get; set; }
        public bool Is13PeriodIncluded { get; set; }
        public NZGSTReportingPeriod ReportingFrequency { get; set; }
        public NZGSTAccountingBasis ReportingBasis { get; set; }
    }
}
