/*
 * Holds the period, form and starting number for receipts to print or e-mail in its own fields,
 * not in the wrapped ReceiptSummaryFilter. ConvertToDTO builds a fresh filter for the query from
 * the dates and the form's template name. UpdateFilter copies another instance's choices in, and
 * ValidationResultsLocal rejects a period that ends before it starts.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>The receipts asked for: their period, the form to print them on and the number the first one printed takes.</summary>
    public class UIPrintReceiptsFilter : UIObject<IReceiptSummaryFilter>
    {
        /// <summary>
        /// The default period runs from the same day a month back up to today; AddMonths clamps to
        /// the last day of a shorter month.
        /// </summary>
        private DateTime _fromDate = DateTime.Today.AddMonths(-1);
        private DateTime _toDate = DateTime.Today;
        private UIFormTemplateDefinition _selectedFormforReceipt;
        private int _startingReceiptNumber = 1;

        public UIPrintReceiptsFilter() : base(new ReceiptSummaryFilter())
        {
        }

        /// <summary>Set for the printing tab, clear for the e-mail tab.</summary>
        public bool IsPrinting { get; set; }

        public DateTime FromDate
        {
            get => _fromDate;
            set { _fromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        public DateTime ToDate
        {
            get => _toDate;
            set { _toDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        public UIFormTemplateDefinition SelectedFormforReceipt
        {
            get => _selectedFormforReceipt;
            set { _selectedFormforReceipt = value; OnPropertyChanged(nameof(SelectedFormforReceipt)); }
        }

        public int StartingReceiptNumber
        {
            get => _startingReceiptNumber;
            set { _startingReceiptNumber = value; OnPropertyChanged(nameof(StartingReceiptNumber)); }
        }

        /// <summary>
        /// Copies through the setters, so each copied value raises its own notification; IsPrinting
        /// is left as it was.
        /// </summary>
        public void UpdateFilter(UIPrintReceiptsFilter filter)
        {
            FromDate = filter.FromDate;
            ToDate = filter.ToDate;
            SelectedFormforReceipt = filter.SelectedFormforReceipt;
            StartingReceiptNumber = filter.StartingReceiptNumber;
        }

        public IReceiptSummaryFilter ConvertToDTO()
        {
            // StartingReceiptNumber and IsPrinting are not sent, and with no form chosen the
            // template name is null.
            return new ReceiptSummaryFilter { FromDate = FromDate, ToDate = ToDate, FormTemplateName = SelectedFormforReceipt?.FormTemplateName };
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // Only the calendar dates are compared, so times of day are ignored and a one-day
            // period, with both dates equal, passes.
            if (FromDate.Date > ToDate.Date)
            {
                yield return new UIValidationResult(this, nameof(FromDate), Severity.Error, "The period must start before it ends.");
            }
        }
    }
}
