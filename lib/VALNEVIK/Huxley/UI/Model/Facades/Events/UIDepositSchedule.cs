/*
 * Binds the deposit schedule fields to the wrapped data object and raises a change event for each
 * field that is set. The balance is always derived as total minus deposit. Choosing a positive
 * preset writes a computed deposit through the DepositAmount setter, which also announces the new
 * balance.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// The deposit schedule screen. Choosing a preset percentage sets the deposit to that share of
    /// the invoice total; the balance is what is left. A prepaid or C.O.D. invoice needs no
    /// balance due date.
    /// </summary>
    public class UIDepositSchedule : UIObject<DepositScheduleData>
    {
        public UIDepositSchedule()
        {
        }

        public UIDepositSchedule(DepositScheduleData data) : base(data)
        {
        }

        public decimal InvoiceTotal
        {
            get { return BusinessObject.InvoiceTotal; }
            set { BusinessObject.InvoiceTotal = value; OnPropertyChanged(nameof(InvoiceTotal)); }
        }

        public DateTime InvoiceOccurredDate
        {
            get { return BusinessObject.InvoiceOccurredDate; }
            set { BusinessObject.InvoiceOccurredDate = value; OnPropertyChanged(nameof(InvoiceOccurredDate)); }
        }

        public TermsPaymentType TermsPaymentType
        {
            get { return BusinessObject.TermsPaymentType; }
            set { BusinessObject.TermsPaymentType = value; OnPropertyChanged(nameof(TermsPaymentType)); }
        }

        /// <summary>
        /// False only for the PreExpiryDate and PostExpiryDate payment types; every other type
        /// needs a balance due date.
        /// </summary>
        public bool IsBalanceDueDateRequired => TermsPaymentType != TermsPaymentType.PreExpiryDate && TermsPaymentType != TermsPaymentType.PostExpiryDate;

        public decimal DepositAmount
        {
            get { return BusinessObject.DepositAmount; }
            set { BusinessObject.DepositAmount = value; OnPropertyChanged(nameof(DepositAmount)); OnPropertyChanged(nameof(BalanceAmount)); }
        }

        /// <summary>
        /// Derived on each read and never stored: a total of 1,000 with a deposit of 250 gives 750.
        /// </summary>
        public decimal BalanceAmount => InvoiceTotal - DepositAmount;

        public DateTime? DepositDueDate
        {
            get { return BusinessObject.DepositDueDate; }
            set { BusinessObject.DepositDueDate = value; OnPropertyChanged(nameof(DepositDueDate)); }
        }

        public DateTime? BalanceDueDate
        {
            get { return BusinessObject.BalanceDueDate; }
            set { BusinessObject.BalanceDueDate = value; OnPropertyChanged(nameof(BalanceDueDate)); }
        }

        /// <summary>The chosen preset percentage; -1 when the deposit is a custom amount.</summary>
        public int SelectedPreset
        {
            get { return BusinessObject.SelectedPreset; }
            set
            {
                // The preset is stored before the deposit is computed, so listeners of the deposit
                // change already see the new preset.
                BusinessObject.SelectedPreset = value;
                // Zero or negative values, such as -1 for a custom deposit, leave the deposit
                // amount as it is.
                if (value > 0)
                {
                    // Rounds half away from zero: a total of 1,234.50 at 15 gives 185.175, which
                    // is stored as 185.18.
                    DepositAmount = Math.Round(InvoiceTotal * value / 100m, 2, MidpointRounding.AwayFromZero);
                }
                OnPropertyChanged(nameof(SelectedPreset));
            }
        }
    }
}
