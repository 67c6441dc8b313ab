/*
 * Exposes one line of an activity slip transaction. Most fields pass through to the wrapped line
 * with a change notice, while the slip id, units, amount and cost per hour are read-only. The
 * facade alone also holds the object of the invoice line that bills the slip.
 */
using System;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>One activity slip being billed, and the invoice line that bills it.</summary>
    public class UIActivitySlipTransactionLine : UIObject<IActivitySlipTransactionLine>
    {
        public UIActivitySlipTransactionLine()
        {
        }

        public UIActivitySlipTransactionLine(IActivitySlipTransactionLine line) : base(line)
        {
        }

        /// <summary>The record of the invoice line that bills the slip, while the invoice is entered.</summary>
        public object SaleTimeBillingLineReference { get; set; }

        public int ActivitySlipTransactionId
        {
            get { return BusinessObject.ActivitySlipTransactionId; }
            set { BusinessObject.ActivitySlipTransactionId = value; OnPropertyChanged(nameof(ActivitySlipTransactionId)); }
        }

        /// <summary>
        /// Read-only here, so a line stays tied to the slip it was built with.
        /// </summary>
        public int ActivitySlipId => BusinessObject.ActivitySlipId;

        public int ActivityId
        {
            get { return BusinessObject.ActivityId; }
            set { BusinessObject.ActivityId = value; OnPropertyChanged(nameof(ActivityId)); }
        }

        public int? JobId
        {
            get { return BusinessObject.JobId; }
            set { BusinessObject.JobId = value; OnPropertyChanged(nameof(JobId)); }
        }

        public DateTime ActivitySlipDate
        {
            get { return BusinessObject.ActivitySlipDate; }
            set { BusinessObject.ActivitySlipDate = value; OnPropertyChanged(nameof(ActivitySlipDate)); }
        }

        public string Notes
        {
            get { return BusinessObject.Notes; }
            set { BusinessObject.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        /// <summary>
        /// No notice is raised for Amount or Units when Rate changes, so a view showing them must
        /// refresh on the Rate notice.
        /// </summary>
        public decimal Rate
        {
            get { return BusinessObject.Rate; }
            set { BusinessObject.Rate = value; OnPropertyChanged(nameof(Rate)); }
        }

        public decimal Units => BusinessObject.Units;

        public decimal Amount => BusinessObject.Amount;

        public decimal CostPerHour => BusinessObject.CostPerHour;
    }
}
