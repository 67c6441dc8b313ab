/*
 * Wraps a receive-money transaction for editing and keeps the UI's extra state beside it. Simple
 * fields pass straight through to the entity. Account, card and category are stored as ids and
 * resolved through the Context each time they are read, so they read as null until a context is
 * set. The currency code and account balance can be supplied by a caller and are held on the
 * wrapper. The lines are wrapped once, on first read, and tied back to this receipt.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A receive money transaction: the account the money goes into, who paid, how, and the lines it is allocated over.</summary>
    public class UICashReceiptEvent : UIEntity<ICashReceiptEvent>, IUIForeignCurrencyTransaction
    {
        /// <summary>
        /// Created on the first read of Lines and reused afterwards.
        /// </summary>
        private UICashReceiptEventLineList _lines;
        /// <summary>
        /// The code given by SetCurrency; while it is null, the code is looked up from the currency
        /// id.
        /// </summary>
        private string _foreignCurrencyCode;

        public UICashReceiptEvent()
        {
        }

        public UICashReceiptEvent(ICashReceiptEvent businessObject) : base(businessObject)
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

        public bool IsTaxInclusive
        {
            get { return BusinessObject.IsTaxInclusive; }
            set { BusinessObject.IsTaxInclusive = value; OnPropertyChanged(nameof(IsTaxInclusive)); }
        }

        public decimal ReceivedAmount
        {
            get { return BusinessObject.ReceivedAmount; }
            set { BusinessObject.ReceivedAmount = value; OnPropertyChanged(nameof(ReceivedAmount)); }
        }

        public decimal? ReceivedAmountForeign
        {
            get { return BusinessObject.ReceivedAmountForeign; }
            set { BusinessObject.ReceivedAmountForeign = value; OnPropertyChanged(nameof(ReceivedAmountForeign)); }
        }

        public UIDocumentAction ReceiptStatus
        {
            // Converted by numeric value between the UI and entity enums, so both need the same
            // number for the same action.
            get { return (UIDocumentAction)BusinessObject.ReceiptStatus; }
            set { BusinessObject.ReceiptStatus = (DocumentAction)value; OnPropertyChanged(nameof(ReceiptStatus)); }
        }

        /// <summary>The account the money is received into.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Null when there is no account id, no context, or no reference object with that
                // id; otherwise the account is wrapped at each read.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                // Setting null clears both the id and the balance. The balance comes from the
                // chosen account's current balance, and only Account is reported.
                BusinessObject.AccountId = value?.Id;
                AccountBalance = value?.CurrentBalance;
                OnPropertyChanged(nameof(Account));
            }
        }

        /// <summary>The balance of the receiving account as the file last gave it.</summary>
        public decimal? AccountBalance { get; private set; }

        /// <summary>
        /// Sets the balance from outside and reports the change under AccountBalance.
        /// </summary>
        public void InjectAccountBalance(decimal? balance)
        {
            AccountBalance = balance;
            OnPropertyChanged(nameof(AccountBalance));
        }

        /// <summary>The card of who paid, as a lookup row.</summary>
        public UICardLookup Card
        {
            // Resolved through the lookup objects, so it gives a lookup row; null when the card is
            // unset or not found.
            get { return Lookup<ICardLookup, UICardLookup>(BusinessObject.CardId); }
            set
            {
                // CardEntity reads the same id, so both properties are reported.
                BusinessObject.CardId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(Card));
                OnPropertyChanged(nameof(CardEntity));
            }
        }

        /// <summary>The whole card of who paid, read from the file.</summary>
        public UICard CardEntity
        {
            get
            {
                ICard card;
                // Read through the reference objects rather than the lookups; it has no setter, so
                // change it through Card.
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        public UICategoryLookup Category
        {
            get { return Lookup<ICategoryLookup, UICategoryLookup>(BusinessObject.CategoryId); }
            set { BusinessObject.CategoryId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Category)); }
        }

        public int? ForeignCurrencyId => BusinessObject.ForeignCurrencyId;

        public decimal? CurrencyExchangeRate => BusinessObject.CurrencyExchangeRate;

        public string ForeignCurrencyCode
        {
            get
            {
                ICurrencyLookup currency;
                // A code from SetCurrency wins. Otherwise the currency id is resolved through the
                // lookup objects, giving null when there is no id, no context or no match.
                return _foreignCurrencyCode ?? (BusinessObject.ForeignCurrencyId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.ForeignCurrencyId.Value, out currency) ? currency.Code : null);
            }
        }

        /// <summary>
        /// Sets id, rate and code together and reports all three. A null code makes
        /// ForeignCurrencyCode fall back to the lookup.
        /// </summary>
        public void SetCurrency(int? currencyId, string currencyCode, decimal exchangeRate)
        {
            BusinessObject.ForeignCurrencyId = currencyId;
            BusinessObject.CurrencyExchangeRate = exchangeRate;
            _foreignCurrencyCode = currencyCode;
            OnPropertyChanged(nameof(ForeignCurrencyId));
            OnPropertyChanged(nameof(ForeignCurrencyCode));
            OnPropertyChanged(nameof(CurrencyExchangeRate));
        }

        /// <summary>How the money was paid: the method and its details.</summary>
        public UIPaymentDetails PaymentDetails
        {
            // When the receipt has no details, empty card payment details are created and stored
            // on it, so even a read changes the receipt and the getter never returns null.
            get { return BuildUIObject<IPaymentDetails, UIPaymentDetails>(BusinessObject.PaymentBankingDetails ?? (BusinessObject.PaymentBankingDetails = new Data.CardPaymentDetails())); }
            set { BusinessObject.PaymentBankingDetails = value?.BusinessObject; OnPropertyChanged(nameof(PaymentDetails)); }
        }

        public UIPaymentMethod PaymentMethod
        {
            get
            {
                // No details, or an id of 0 or less, means no method; otherwise the method is
                // fetched from the payment method service on each read.
                var id = BusinessObject.PaymentBankingDetails?.PaymentMethodId ?? 0;
                return id > 0 && Context != null ? BuildUIObject<IPaymentMethod, UIPaymentMethod>(Context.CreateService<IPaymentMethodService>().GetItemById(id)) : null;
            }
            set
            {
                // Goes through PaymentDetails, so details are created if missing. Null stores 0,
                // which reads back as no method.
                PaymentDetails.BusinessObject.PaymentMethodId = value?.Id ?? 0;
                OnPropertyChanged(nameof(PaymentMethod));
            }
        }

        /// <summary>Whether saving also makes these payment details the customer's own.</summary>
        public bool UpdateCustomerPaymentDetails { get; set; }

        public bool IsEditPaymentMethodAllowed { get; set; }

        public bool IsInEditTemplateMode { get; set; }

        public string LocalizedTaxLabel { get; set; }

        /// <summary>The screen the receipt was entered on.</summary>
        public UIViewType CreatedByScreen { get; set; }

        /// <summary>The receipt's lines; adding or removing one here adds or removes it in the receipt.</summary>
        public UICashReceiptEventLineList Lines
        {
            get
            {
                // Built once: the existing lines get this receipt's context and are linked to it
                // as their parent.
                if (_lines == null)
                {
                    _lines = new UICashReceiptEventLineList(BusinessObject.Lines);
                    foreach (var line in _lines)
                    {
                        // The context in place at the first read is the one given; lines added
                        // later get only the parent link from the handler below.
                        line.SetContext(Context);
                        line.InjectParentUIEvent(this);
                    }
                    // A line added later (such as a new row of the screen's grid) belongs to the receipt too.
                    _lines.ListChanged += (sender, e) => { if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded) _lines[e.NewIndex].InjectParentUIEvent(this); };
                }
                return _lines;
            }
        }

        /// <summary>
        /// Shared by Card and Category: returns the wrapped lookup row, or null when the id is
        /// null, there is no context, or no lookup object has that id.
        /// </summary>
        private TUI Lookup<TLookup, TUI>(int? id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }
    }
}
