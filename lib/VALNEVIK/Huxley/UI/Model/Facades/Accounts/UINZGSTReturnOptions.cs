/*
 * Editable GST return options over INZGSTReturnOptions. Each getter reads the business object.
 * Each setter writes the business object first and then raises property-changed with the
 * property's name, so a bound form sees the saved value. Nothing is cached or validated here: any
 * date, flag or enum value is passed straight through to the business object.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The company's GST return options.</summary>
    public class UINZGSTReturnOptions : UIObject<INZGSTReturnOptions>
    {
        public UINZGSTReturnOptions()
        {
        }

        public UINZGSTReturnOptions(INZGSTReturnOptions options) : base(options)
        {
        }

        public DateTime LastReportingDate
        {
            get { return BusinessObject.LastReportingDate; }
            // The write and the notification share one line. A handler that reads
            // LastReportingDate during the notification sees the new date.
            set { BusinessObject.LastReportingDate = value; OnPropertyChanged(nameof(LastReportingDate)); }
        }

        public bool Is13PeriodIncluded
        {
            get { return BusinessObject.Is13PeriodIncluded; }
            set { BusinessObject.Is13PeriodIncluded = value; OnPropertyChanged(nameof(Is13PeriodIncluded)); }
        }

        /// <summary>
        /// The frequency and the basis are the NZGSTReportingPeriod and NZGSTAccountingBasis enums,
        /// stored as given.
        /// </summary>
        public NZGSTReportingPeriod ReportingFrequency
        {
            get { return BusinessObject.ReportingFrequency; }
            set { BusinessObject.ReportingFrequency = value; OnPropertyChanged(nameof(ReportingFrequency)); }
        }

        public NZGSTAccountingBasis ReportingBasis
        {
            get { return BusinessObject.ReportingBasis; }
            set { BusinessObject.ReportingBasis = value; OnPropertyChanged(nameof(ReportingBasis)); }
        }
    }
}
