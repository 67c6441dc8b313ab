/*
 * Holds the year and option the review lists by, notifies bound views on each change, and turns
 * both into the DTO sent for the listing.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.API.Compliance;

namespace VALNEVIK.Huxley.UI.Model.Facades.Purchases
{
    /// <summary>The financial year and the payments of it the review lists.</summary>
    public class UIReviewReportableTransactionsFilter : INotifyPropertyChanged
    {
        private int _year;
        private ReportableTransactionOptions _option;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Year
        {
            get { return _year; }
            // PropertyChanged is raised on every set, even when the value is unchanged.
            set { _year = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Year))); }
        }

        public ReportableTransactionOptions Option
        {
            get { return _option; }
            set { _option = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Option))); }
        }

        /// <summary>
        /// Changes only the year; the chosen option is kept.
        /// </summary>
        public void UpdateFilter(int year)
        {
            Year = year;
        }

        public ReportableTransactionsFilterDTO ConvertToDTO()
        {
            // Year and Option are copied as values, so later changes to the filter do not reach a
            // DTO already made.
            return new ReportableTransactionsFilterDTO { Year = Year, Option = Option };
        }
    }
}
