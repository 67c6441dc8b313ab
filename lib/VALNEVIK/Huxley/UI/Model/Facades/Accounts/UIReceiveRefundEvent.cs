/*
 * Editable view of a supplier refund over IReceiveRefundEvent. Scalar setters write the business
 * object and then raise property-changed. The account, card and payment details are resolved from
 * stored ids or objects, with the session Context used for the account and the card. The caller
 * can also inject the card and the payment method. Money lives on the refund's lines:
 * ReceivedAmount totals them but writes only to the first line. Lines mirrors every insert and
 * remove into the business object's own line list, so both lists stay in the same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>A refund received from a supplier for a debit: the account the money goes into, the supplier, the debit and the amount.</summary>
    public class UIReceiveRefundEvent : UIEntity<IReceiveRefundEvent>, IUIBasePaymentDetail
    {
        /// <summary>
        /// Created on the first read of Lines and then reused. It holds its own wrappers, kept in
        /// step with BusinessObject.Lines.
        /// </summary>
        private LineList _lines;
        /// <summary>
        /// This holds either an injected card or the one resolved on the first successful read of
        /// Card. While it is non-null, Card never looks the card up again.
        /// </summary>
        private UICard _card;
        /// <summary>
        /// Only InjectPaymentMethodObject sets this; nothing here reads a payment method from the
        /// business object.
        /// </summary>
        private UIPaymentMethod _paymentMethod;
        /// <summary>
        /// The getter of ReceivedAmountForeign returns this field, not the line's AmountForeign,
        /// and the field starts at 0 until it is set.
        /// </summary>
        private decimal _receivedAmountForeign;

        public UIReceiveRefundEvent()
        {
        }

        public UIReceiveRefundEvent(IReceiveRefundEvent businessObject) : base(businessObject)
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

        public int? CategoryId
        {
            get { return BusinessObject.CategoryId; }
            set { BusinessObject.CategoryId = value; OnPropertyChanged(nameof(CategoryId)); }
        }

        public int PurchaseEventId
        {
            get { return BusinessObject.PurchaseEventId; }
            set { BusinessObject.PurchaseEventId = value; OnPropertyChanged(nameof(PurchaseEventId)); }
        }

        /// <summary>The account the money goes into.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Returns null when no AccountId is stored, no Context is set, or the id is not
                // found. Nothing is cached, so the lookup and BuildUIObject run on every read.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            // Only the id is stored, and assigning null clears AccountId. The getter resolves the
            // account again from that id.
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        public UICard Card
        {
            get
            {
                ICard card;
                // The first successful lookup is kept in _card. A failed lookup returns null
                // without storing anything, so a later read tries again, for example once Context
                // is set.
                return _card ?? (BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? _card = BuildUIObject<ICard, UICard>(card) : null);
            }
        }

        /// <summary>
        /// CardEntity returns the same object as Card, by a second name.
        /// </summary>
        public UICard CardEntity => Card;

        /// <summary>
        /// This replaces the cached card without changing BusinessObject.CardId, so Card can differ
        /// from the stored card id afterwards.
        /// </summary>
        public void InjectCardObject(UICard card)
        {
            _card = card;
            OnPropertyChanged(nameof(Card));
        }

        /// <summary>
        /// PaymentMethod is null until InjectPaymentMethodObject is called.
        /// </summary>
        public UIPaymentMethod PaymentMethod => _paymentMethod;

        public void InjectPaymentMethodObject(UIPaymentMethod paymentMethod)
        {
            _paymentMethod = paymentMethod;
            OnPropertyChanged(nameof(PaymentMethod));
        }

        /// <summary>The refund's one line, adding to it adds to the stored refund.</summary>
        public Collection<UIReceiveRefundEventLine> Lines => _lines ?? (_lines = new LineList(this));

        /// <summary>The amount received in the file's currency, kept on the refund's line.</summary>
        public decimal ReceivedAmount
        {
            // Totals the Amount values of all lines. For example, lines of 40 and 60 give 100, and
            // with no lines the result is 0.
            get { return BusinessObject.Lines.Sum(l => l.Amount.Value); }
            set
            {
                // Only the first line is written. With no lines the value is dropped, but the
                // change is still announced.
                var line = BusinessObject.Lines.FirstOrDefault();
                if (line != null)
                {
                    line.Amount.Value = value;
                }
                OnPropertyChanged(nameof(ReceivedAmount));
            }
        }

        public decimal ReceivedAmountForeign
        {
            // Reads the local field only, as set by the setter below.
            get { return _receivedAmountForeign; }
            set
            {
                _receivedAmountForeign = value;
                var line = BusinessObject.Lines.FirstOrDefault();
                if (line != null)
                {
                    // This copies the value onto the same first line that ReceivedAmount writes.
                    line.AmountForeign = value;
                }
                OnPropertyChanged(nameof(ReceivedAmountForeign));
            }
        }

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        public string ForeignCurrencyCode
        {
            get { return BusinessObject.ForeignCurrencyCode; }
            set { BusinessObject.ForeignCurrencyCode = value; OnPropertyChanged(nameof(ForeignCurrencyCode)); }
        }

        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        /// <summary>The rate of the bill that left the debit.</summary>
        public decimal? OriginalDebitCurrencyExchangeRate
        {
            get { return BusinessObject.OriginalDebitCurrencyExchangeRate; }
            set { BusinessObject.OriginalDebitCurrencyExchangeRate = value; OnPropertyChanged(nameof(OriginalDebitCurrencyExchangeRate)); }
        }

        public UIPaymentDetails PaymentDetails
        {
            // Nothing is cached: each read passes the current PaymentBankingDetails to
            // BuildUIObject.
            get { return BuildUIObject<IPaymentDetails, UIPaymentDetails>(BusinessObject.PaymentBankingDetails); }
            // Stores the wrapper's business object, not the wrapper itself; assigning null clears
            // the details.
            set { BusinessObject.PaymentBankingDetails = value?.BusinessObject; OnPropertyChanged(nameof(PaymentDetails)); }
        }

        /// <summary>
        /// This explicit interface member gives IUIBasePaymentDetail callers the same details,
        /// typed as IUIObject&lt;IPaymentDetails&gt;.
        /// </summary>
        IUIObject<IPaymentDetails> IUIBasePaymentDetail.PaymentDetails => PaymentDetails;

        /// <summary>Keep the refund's payment details as the supplier's refund details.</summary>
        public bool UpdateCustomerPaymentDetails { get; set; }

        /// <summary>
        /// This flag is held on the wrapper only and is never written to the business object.
        /// </summary>
        public bool IsEditPaymentMethodAllowed { get; set; }

        /// <summary>
        /// A Collection whose insert and remove overrides repeat each change on the refund's
        /// business lines, at the same index.
        /// </summary>
        private class LineList : Collection<UIReceiveRefundEventLine>
        {
            private readonly UIReceiveRefundEvent _refund;

            /// <summary>
            /// Starts with one wrapper for each existing business line, in the same order, so the
            /// indexes match from the start.
            /// </summary>
            public LineList(UIReceiveRefundEvent refund) : base(refund.BusinessObject.Lines.Select(l => new UIReceiveRefundEventLine(l)).ToList())
            {
                _refund = refund;
            }

            protected override void InsertItem(int index, UIReceiveRefundEventLine item)
            {
                base.InsertItem(index, item);
                // The business line goes in at the same index as the wrapper. For example, adding
                // to an empty list puts it at index 0 in both lists.
                _refund.BusinessObject.Lines.Insert(index, item.BusinessObject);
            }

            protected override void RemoveItem(int index)
            {
                // The business line is removed first, while the index still points at the matching
                // entry in both lists.
                _refund.BusinessObject.Lines.RemoveAt(index);
                base.RemoveItem(index);
            }
        }
    }
}
