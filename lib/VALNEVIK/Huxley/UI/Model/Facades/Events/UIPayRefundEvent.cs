/*
 * Models a refund of customer credit over a business object. Setters write through to the object
 * and raise change notifications. The refund amount is read as the sum of all lines but written
 * only to the first line. The account, card and currency code resolve through the context and are
 * null without one. SetAddress builds the address text from the first address on the customer's
 * card. The linked sale and any currency code that is set are held only on this object.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A refund of a customer's credit: the bank account it is paid from, the customer, and the sale whose credit it pays out.</summary>
    public class UIPayRefundEvent : UIEntity<IPayRefundEvent>
    {
        /// <summary>
        /// Set through ForeignCurrencyCode. While it is null, the code comes from the currency
        /// lookup of ForeignCurrencyId.
        /// </summary>
        private string _foreignCurrencyCode;

        public UIPayRefundEvent()
        {
        }

        public UIPayRefundEvent(IPayRefundEvent businessObject) : base(businessObject)
        {
        }

        public bool IsNew => BusinessObject.IsNew;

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

        public string Address
        {
            get { return BusinessObject.Address; }
            set { BusinessObject.Address = value; OnPropertyChanged(nameof(Address)); }
        }

        public UIDocumentAction RemittanceStatus
        {
            get { return (UIDocumentAction)BusinessObject.RemittanceStatus; }
            set { BusinessObject.RemittanceStatus = (DocumentAction)value; OnPropertyChanged(nameof(RemittanceStatus)); }
        }

        public bool ChequeAlreadyPrinted
        {
            get { return BusinessObject.ChequeAlreadyPrinted; }
            set { BusinessObject.ChequeAlreadyPrinted = value; OnPropertyChanged(nameof(ChequeAlreadyPrinted)); }
        }

        /// <summary>
        /// Read from the business object, not derived from the sign of the amount.
        /// </summary>
        public bool IsReversal => BusinessObject.IsReversal;

        /// <summary>The bank account the refund is paid from.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        public UICardLookup Card
        {
            get
            {
                ICardLookup card;
                // Read-only. Returns null when there is no card id, no context, or no lookup row
                // for the id.
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null;
            }
        }

        /// <summary>The overpaid sale whose credit is refunded.</summary>
        public ISaleEvent LinkedSale { get; set; }

        /// <summary>Takes the address the refund is made out to from the customer's card: its first address for a copy from the card, none otherwise.</summary>
        public void SetAddress(AddressNames addressName)
        {
            ICard card;
            // A card with no address list, or no address, also yields an empty address.
            var address = addressName == AddressNames.FromThisCopy && BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? new UICardAddress(card).Addresses?.FirstOrDefault() : null;
            // Example: street S, city C, an empty state, postal code P and an empty country give
            // two lines, "S" and "C P". Empty parts and empty lines are dropped.
            Address = address == null ? string.Empty : string.Join(Environment.NewLine, new[] { address.Street, string.Join(" ", new[] { address.City, address.State, address.PostalCode }.Where(p => !string.IsNullOrEmpty(p))), address.Country }.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>The amount refunded in the file's currency.</summary>
        public decimal? RefundAmount
        {
            // Reads the sum of all lines, which is 0 when there are none.
            get { return BusinessObject.Lines.Sum(l => l.Amount.Value); }
            set
            {
                // First() throws InvalidOperationException when there are no lines, and null is
                // stored as 0. Example: with lines of 40 and 60, setting 30 changes only the first
                // line, so the refund then reads 90.
                BusinessObject.Lines.First().Amount.Value = value ?? 0;
                OnPropertyChanged(nameof(RefundAmount));
                // Amount mirrors RefundAmount, so both are notified.
                OnPropertyChanged(nameof(Amount));
            }
        }

        public decimal? Amount => RefundAmount;

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        public string ForeignCurrencyCode
        {
            get
            {
                ICurrencyLookup currency;
                // A code set through the setter wins over the lookup. The result is null when
                // there is no currency id, no context, or no matching currency.
                return _foreignCurrencyCode ?? (BusinessObject.ForeignCurrencyId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.ForeignCurrencyId.Value, out currency) ? currency.Code : null);
            }
            set { _foreignCurrencyCode = value; OnPropertyChanged(nameof(ForeignCurrencyCode)); }
        }

        /// <summary>Today's rate, which values the refund.</summary>
        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        /// <summary>The rate of the sale that left the credit.</summary>
        public decimal? OriginalCreditCurrencyExchangeRate
        {
            get { return BusinessObject.OriginalCreditCurrencyExchangeRate; }
            set { BusinessObject.OriginalCreditCurrencyExchangeRate = value; OnPropertyChanged(nameof(OriginalCreditCurrencyExchangeRate)); }
        }
    }
}
