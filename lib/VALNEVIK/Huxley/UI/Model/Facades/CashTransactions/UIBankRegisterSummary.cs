/*
 * Read-only row of the bank register list: the date, amounts, balance and reconciled state read
 * through to the wrapped summary, while two display flags live on the facade.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    /// <summary>A row of the bank register as the screen lists it.</summary>
    public class UIBankRegisterSummary : UIObject<IBankRegisterSummary>
    {
        private bool _hasAttachment;

        public UIBankRegisterSummary()
        {
        }

        public UIBankRegisterSummary(IBankRegisterSummary summary) : base(summary)
        {
        }

        public DateTime Date => BusinessObject.Date;

        public string IdNumber => BusinessObject.IdNumber;

        public string CardName => BusinessObject.CardName;

        public string Memo => BusinessObject.Memo;

        public decimal Deposit => BusinessObject.Deposit;

        public decimal Withdrawal => BusinessObject.Withdrawal;

        public decimal Balance => BusinessObject.Balance;

        public bool IsReconciled => BusinessObject.IsReconciled;

        /// <summary>
        /// Raises no change notice, so a bound view sees a new value only when it reads the row
        /// again.
        /// </summary>
        public bool UseNameInsteadOfNumber { get; set; }

        public bool HasAttachment
        {
            get { return _hasAttachment; }
            // Held here, not in the summary; the notice lets an attachment mark appear on a row
            // already shown.
            set { _hasAttachment = value; OnPropertyChanged(nameof(HasAttachment)); }
        }
    }
}
