using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A spend money transaction: the account the money is paid from, who was paid, and the lines it is allocated over.</summary>
    public class UICashPaymentEvent : UIEntity<ICashPaymentEvent>, IUIForeignCurrencyTransaction, UIBusinessEvent, IUITaxInformationList
    {
        private UICashPaymentEventLineList _lines;
        private string _foreignCurrencyCode;

        public UICashPaymentEvent()
        {
        }

        public UICashPaymentEvent(ICashPaymentEvent businessObject) : base(businessObject)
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

        public decimal PaidAmount
        {
            get { return BusinessObject.PaidAmount; }
            set { BusinessObject.PaidAmount = value; OnPropertyChanged(nameof(PaidAmount)); }
        }

        public decimal? PaidAmountForeign
        {
            get { return BusinessObject.PaidAmountForeign; }
            set { BusinessObject.PaidAmountForeign = value; OnPropertyChanged(nameof(PaidAmountForeign)); }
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

        /// <summary>The text the payee's bank statement shows.</summary>
        public string StatementText
        {
            get { return BusinessObject.StatementText; }
            set { BusinessObject.StatementText = value; OnPropertyChanged(nameof(StatementText)); }
        }

        public string ParticularsNZ
        {
            get { return BusinessObject.ParticularsNZ; }
            set { BusinessObject.ParticularsNZ = value; OnPropertyChanged(nameof(ParticularsNZ)); }
        }

        public string CodeNZ
        {
            get { return BusinessObject.CodeNZ; }
            set { BusinessObject.CodeNZ = value; OnPropertyChanged(nameof(CodeNZ)); }
        }

        public string ReferenceNZ
        {
            get { return BusinessObject.ReferenceNZ; }
            set { BusinessObject.ReferenceNZ = value; OnPropertyChanged(nameof(ReferenceNZ)); }
        }

        /// <summary>The payee's address printed on the cheque or remittance advice.</summary>
        public string Address
        {
            get { return BusinessObject.Address; }
            set { BusinessObject.Address = value; OnPropertyChanged(nameof(Address)); }
        }

        public bool TaxablePaymentsReporting
        {
            get { return BusinessObject.TaxablePaymentsReporting; }
            set { BusinessObject.TaxablePaymentsReporting = value; OnPropertyChanged(nameof(TaxablePaymentsReporting)); }
        }

        public Guid? Uid => BusinessObject.UID;

        /// <summary>The account the money is paid from.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set
            {
                BusinessObject.AccountId = value?.Id;
                AccountBalance = value?.CurrentBalance;
                OnPropertyChanged(nameof(Account));
            }
        }

        /// <summary>The balance of the paying account as the file last gave it.</summary>
        public decimal? AccountBalance { get; private set; }

        public void InjectAccountBalance(decimal? balance)
        {
            AccountBalance = balance;
            OnPropertyChanged(nameof(AccountBalance));
        }

        /// <summary>The card of who was paid, as a lookup row.</summary>
        public UICardLookup Card
        {
            get { return Lookup<ICardLookup, UICardLookup>(BusinessObject.CardId); }
            set
            {
                BusinessObject.CardId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(Card));
                OnPropertyChanged(nameof(CardEntity));
            }
        }

        /// <summary>The whole card of who was paid, read from the file.</summary>
        public UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        /// <summary>What the payment takes from the supplier card it is made to; null for no card or another kind of card.</summary>
        public UICardExtras CardExtras
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) && card is ISupplier ? new UICardExtras((ISupplier)card) : null;
            }
        }

        /// <summary>The addresses of the card the payment is made to.</summary>
        public UICardAddress CardAddress
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? new UICardAddress(card) : null;
            }
        }

        /// <summary>The total of the lines without tax; the tax on them is kept as the payment's effective tax amount.</summary>
        public decimal? Amount => Lines.Sum(l => l.Amount) - (IsTaxInclusive ? TaxTotal : 0);

        private decimal TaxTotal => Lines.Sum(l => l.TaxAmount);

        /// <summary>Keeps the payment's tax and total in step after a line's amount or tax code changed.</summary>
        internal void OnLinesChanged()
        {
            BusinessObject.EffectiveTaxAmount = TaxTotal;
            OnPropertyChanged(nameof(Amount));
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
                return _foreignCurrencyCode ?? (BusinessObject.ForeignCurrencyId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.ForeignCurrencyId.Value, out currency) ? currency.Code : null);
            }
        }

        public void SetCurrency(int? currencyId, string currencyCode, decimal exchangeRate)
        {
            BusinessObject.ForeignCurrencyId = currencyId;
            BusinessObject.CurrencyExchangeRate = exchangeRate;
            _foreignCurrencyCode = currencyCode;
            OnPropertyChanged(nameof(ForeignCurrencyId));
            OnPropertyChanged(nameof(ForeignCurrencyCode));
            OnPropertyChanged(nameof(CurrencyExchangeRate));
        }

        public bool IsInEditTemplateMode { get; set; }

        /// <summary>The day an electronic payment's bank file is sent to the bank.</summary>
        public DateTime TransmissionDate { get; set; } = DateTime.Today;

        public string LocalizedTaxLabel { get; set; }

        /// <summary>The screen the receipt was entered on.</summary>
        public UIViewType CreatedByScreen { get; set; }

        /// <summary>The payment's lines; adding or removing one here adds or removes it in the payment.</summary>
        public UICashPaymentEventLineList Lines
        {
            get
            {
                if (_lines == null)
                {
                    _lines = new UICashPaymentEventLineList(BusinessObject.Lines);
                    foreach (var line in _lines)
                    {
                        line.SetContext(Context);
                        line.InjectParentUIEvent(this);
                    }
                    // A line added later (such as a new row of the screen's grid) belongs to the payment too.
                    _lines.ListChanged += (sender, e) => { if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded) _lines[e.NewIndex].InjectParentUIEvent(this); };
                }
                return _lines;
            }
        }

        /// <summary>The lines, each taxed under its tax code, as the tax information screen lists them.</summary>
        public IEnumerable<IUITaxInfomationListItem> GetListItems() => Lines;

        private TUI Lookup<TLookup, TUI>(int? id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }
    }
}
