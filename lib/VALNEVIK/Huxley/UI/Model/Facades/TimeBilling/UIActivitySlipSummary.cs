/*
 * One slip row of the billing screen. The read-only properties pass through the stored slip
 * summary. The bill, adjustment, checked and tax fields are screen state kept only in this object;
 * they start at zero or false and raise change notices when set. CalculatedAdjustmentCount turns
 * the money adjustment into units at the slip's rate.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivitySlipSummary : UIObject<IActivitySlipSummary>
    {
        /// <summary>
        /// Screen-only values that are never written to the wrapped summary, so a row rebuilt from
        /// the summary starts them at zero again.
        /// </summary>
        private decimal _billInDollar;
        private decimal _billInUnits;
        private decimal _adjustmentInDollar;
        private decimal _adjustmentInUnits;
        private bool _checked;
        private decimal _taxTransaction;

        public UIActivitySlipSummary()
        {
        }

        public UIActivitySlipSummary(IActivitySlipSummary summary) : base(summary)
        {
        }

        public int? CustomerId => BusinessObject.CustomerId;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal Units => BusinessObject.Units;

        public decimal Amount => BusinessObject.Amount;

        public int Id => BusinessObject.Id;

        public ActivityUnit ActivityUnitType => BusinessObject.ActivityUnitType;

        public int ActivityId => BusinessObject.ActivityId;

        public int? JobId => BusinessObject.JobId;

        public DateTime Date => BusinessObject.Date;

        public string Notes => BusinessObject.Notes;

        public decimal Rate => BusinessObject.Rate;

        public ITaxCode TaxCode => BusinessObject.TaxCode;

        public decimal Actual => BusinessObject.Actual;

        public decimal ActualinUnits => BusinessObject.ActualinUnits;

        public decimal AdjustmentAmount => BusinessObject.AdjustmentAmount;

        public decimal AdjustmentUnits => BusinessObject.AdjustmentUnits;

        public decimal Billed => BusinessObject.Billed;

        public decimal BilledinUnits => BusinessObject.BilledinUnits;

        /// <summary>
        /// Setting the dollar amount does not update the unit amount, nor the reverse; the caller
        /// must keep the two in step.
        /// </summary>
        public decimal BillInDollar
        {
            get { return _billInDollar; }
            set
            {
                _billInDollar = value;
                OnPropertyChanged(nameof(BillInDollar));
            }
        }

        /// <summary>
        /// TemporaryUnit reads this value but gets no change notice of its own when it changes.
        /// </summary>
        public decimal BillInUnits
        {
            get { return _billInUnits; }
            set
            {
                _billInUnits = value;
                OnPropertyChanged(nameof(BillInUnits));
            }
        }

        /// <summary>
        /// Also drives CalculatedAdjustmentCount, but no notice is raised for that property, so
        /// views bound to it must refresh on this notice. E.g. 45.50 at a rate of 30 gives 45.50 /
        /// 30 = 1.5166…, which rounds to 1.52; at a rate of 0 the count is 0 rather than a division
        /// error.
        /// </summary>
        public decimal AdjustmentInDollar
        {
            get { return _adjustmentInDollar; }
            set
            {
                _adjustmentInDollar = value;
                OnPropertyChanged(nameof(AdjustmentInDollar));
            }
        }

        public decimal AdjustmentInUnits
        {
            get { return _adjustmentInUnits; }
            set
            {
                _adjustmentInUnits = value;
                OnPropertyChanged(nameof(AdjustmentInUnits));
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                OnPropertyChanged(nameof(Checked));
            }
        }

        /// <summary>The units billed now, kept on the slip until the invoice is saved.</summary>
        public decimal TemporaryUnit => BillInUnits;

        /// <summary>The units that the money adjustment stands for at the slip's rate.</summary>
        public decimal CalculatedAdjustmentCount => Rate == 0 ? 0 : Math.Round(AdjustmentInDollar / Rate, 2);

        /// <summary>The slip's place in the loaded list, which is also its line of the sale that works out its tax.</summary>
        public int Index { get; set; }

        /// <summary>
        /// Starts at zero and holds only what a caller sets; nothing here computes the tax.
        /// </summary>
        public decimal TaxTransaction
        {
            get { return _taxTransaction; }
            set
            {
                _taxTransaction = value;
                OnPropertyChanged(nameof(TaxTransaction));
            }
        }
    }
}
