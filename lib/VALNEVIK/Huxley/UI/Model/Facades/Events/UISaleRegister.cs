/*
 * Presents one sales-register row read-only from an ISaleRegisterSummary, passing most values
 * straight through from BusinessObject. Two values live only on this object: a card set with
 * SetCardForAddress, which then replaces the card looked up by CardId, and HasAttachedDocuments.
 * Both raise a property change when set.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleRegister : UIObject<ISaleRegisterSummary>, IUISalesRegister
    {
        private bool _hasAttachedDocuments;
        private UICardLookup _card;

        public UISaleRegister()
        {
        }

        public UISaleRegister(ISaleRegisterSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string SaleType => BusinessObject.SaleType;

        public SaleRegisterType Type => BusinessObject.Type;

        public int? CardId => BusinessObject.CardId;

        public string InvoiceNumber => BusinessObject.InvoiceNumber;

        public DateTime Date => BusinessObject.Date;

        public DateTime DateOccurred => Date;

        /// <summary>
        /// Returns the card given to SetCardForAddress if there is one. Otherwise it looks up
        /// CardId through Context and builds a new UICardLookup on each read. It is null when there
        /// is no card id, no context or no match.
        /// </summary>
        public UICardLookup Card
        {
            get
            {
                ICardLookup card;
                return _card ?? (BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null);
            }
        }

        public void SetCardForAddress(UICardLookup card, bool setAddress)
        {
            _card = card;
            OnPropertyChanged(nameof(Card));
        }

        public string CustomerName => BusinessObject.CustomerName;

        public string CustomerPO => BusinessObject.CustomerPO;

        public decimal Amount => BusinessObject.Amount;

        public decimal BalanceDue => BusinessObject.BalanceDue;

        public SaleRegisterStatus Status => BusinessObject.Status;

        public int? ForeignCurrencyId => BusinessObject.ForeignCurrencyId;

        public string Memo => BusinessObject.Memo;

        /// <summary>
        /// Held only on this object, not on the summary, and false until set.
        /// </summary>
        public bool HasAttachedDocuments
        {
            get { return _hasAttachedDocuments; }
            set { _hasAttachedDocuments = value; OnPropertyChanged(nameof(HasAttachedDocuments)); }
        }
    }
}
