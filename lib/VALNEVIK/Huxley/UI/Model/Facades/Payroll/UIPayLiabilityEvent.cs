/*
 * Presents a pay liabilities payment for editing. The event fields write through to the payment
 * and raise change notices. The account is looked up in the Context by its nullable id, and the
 * card is injected from outside and written back as CardId. The date range and the card wrapper
 * are kept only in this wrapper. Amount, HasLines and LinesType are worked out from the payment's
 * lines on every read.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>A payment of payroll liabilities, with the dates the liabilities paid were accrued between.</summary>
    public class UIPayLiabilityEvent : UIEntity<IPayLiabilityEvent>
    {
        /// <summary>
        /// These dates are not stored on the payment; both start at DateTime.MinValue until set.
        /// </summary>
        private DateTime _fromDate;
        private DateTime _toDate;
        private UICard _cardEntity;

        public UIPayLiabilityEvent()
        {
        }

        public UIPayLiabilityEvent(IPayLiabilityEvent businessObject) : base(businessObject)
        {
        }

        public string EventId
        {
            get { return BusinessObject.EventId; }
            set { BusinessObject.EventId = value; OnPropertyChanged(nameof(EventId)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            set { BusinessObject.DateOccurred = value; OnPropertyChanged(nameof(DateOccurred)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        public string StatementText
        {
            get { return BusinessObject.StatementText; }
            set { BusinessObject.StatementText = value; OnPropertyChanged(nameof(StatementText)); }
        }

        public bool ChequeAlreadyPrinted
        {
            get { return BusinessObject.ChequeAlreadyPrinted; }
            set { BusinessObject.ChequeAlreadyPrinted = value; OnPropertyChanged(nameof(ChequeAlreadyPrinted)); }
        }

        /// <summary>The account the liabilities are paid from.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Gives null when the id is empty, no Context is attached, or the id is not found.
                // The HasValue and Context checks run first, so neither a null id nor a null
                // Context reaches the lookup.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                // Clearing the account stores a null id.
                BusinessObject.AccountId = value?.Id;
                OnPropertyChanged(nameof(Account));
            }
        }

        /// <summary>The card the liabilities are paid to.</summary>
        public UICard CardEntity => _cardEntity;

        public void InjectCardEntity(UICard card)
        {
            _cardEntity = card;
            // Keeps the payment's CardId in step with the card held here; a null card clears both.
            BusinessObject.CardId = card?.Id;
            OnPropertyChanged(nameof(CardEntity));
        }

        /// <summary>The first day of the pays whose liabilities are offered.</summary>
        public DateTime FromDate
        {
            get { return _fromDate; }
            set { _fromDate = value; OnPropertyChanged(nameof(FromDate)); }
        }

        /// <summary>The last day of the pays whose liabilities are offered.</summary>
        public DateTime ToDate
        {
            get { return _toDate; }
            set { _toDate = value; OnPropertyChanged(nameof(ToDate)); }
        }

        /// <summary>
        /// True when the payment has at least one line of any kind.
        /// </summary>
        public bool HasLines => BusinessObject.Lines.Any();

        /// <summary>The kind of liability the payment's lines pay.</summary>
        public PayLiabilityType LinesType
        {
            get
            {
                // Only the first line decides the kind. The checks run in the order deduction,
                // expense, tax, and anything else, including no lines at all, counts as
                // superannuation. So a payment whose first line is a tax line gives Tax, and an
                // empty payment gives Superannuation.
                var line = BusinessObject.Lines.FirstOrDefault();
                return line is IPayLiabilityEventDeductionLine ? PayLiabilityType.Deduction
                    : line is IPayLiabilityEventExpenseLine ? PayLiabilityType.Expense
                    : line is IPayLiabilityEventTaxLine ? PayLiabilityType.Tax
                    : PayLiabilityType.Superannuation;
            }
        }

        /// <summary>
        /// Summed afresh on every read, so a payment with no lines gives 0; for example, lines of
        /// 120.50 and 79.50 give 200.
        /// </summary>
        public decimal Amount => BusinessObject.Lines.Sum(l => l.Amount);
    }
}
