/*
 * Binds a sale record to the sale entry screen and keeps its totals current. Lines are wrapped
 * lazily over the record's stored line list, and when that list is built, lines without a tax code
 * take the customer's code. The single stored line typed as freight is wrapped apart from them and
 * reached through GetFreightLine. Every list change, every freight change and every property
 * change of an attached line ends in OnTotalsChanged, which announces subtotal, tax and total
 * together. The credit terms wrapper is built once per record, and its changes, like date changes,
 * write the derived due date back to the record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A quote, order or invoice being entered: the customer and where it is sent, its lines and
    /// freight, whether prices include tax, its terms and totals. The subtotal is the lines'
    /// amounts and the freight; the total adds the tax when prices are before tax.
    /// </summary>
    public abstract class UIEnterSale<TSale, TLine> : UIEntity<TSale>, IUIEnterSales, IUISaleTerms, IUITaxInformationList
        where TSale : class, ISaleBase
        where TLine : UIEnterSalesLine
    {
        /// <summary>
        /// These four fields cache views of the current record; InjectBusinessObject clears them.
        /// </summary>
        private UIEnterSalesLineList<TLine> _lines;
        private IList<ISaleLineBase> _store;
        private TLine _freightLine;
        private UICreditTerms _creditTerms;
        /// <summary>
        /// Held only here and not cleared by InjectBusinessObject. It is applied to untaxed lines
        /// when the line list is built, and to every financial line when it is set.
        /// </summary>
        private UITaxCode _customerTaxCode;
        /// <summary>
        /// The last default memo offered; DefaultMemo compares against it to tell whether the memo
        /// was changed by hand.
        /// </summary>
        private string _defaultMemo;

        protected UIEnterSale()
        {
        }

        protected UIEnterSale(TSale sale) : base(sale)
        {
        }

        /// <summary>The line model of a stored line of the sale.</summary>
        protected abstract TLine WrapLine(ISaleLineBase line);

        public abstract string SaleType { get; }

        /// <summary>What a stored normal line sells, by the sale's layout: items, time billed, or services (a hybrid sale mixes them).</summary>
        protected LayoutType KindOf(ISaleLineBase line)
        {
            // A time billing layout makes every line time billed. Otherwise an activity marks a
            // line as time billed unless the layout is Item. In a service layout, a line with an
            // ItemId gives Item, one with an ActivityId gives TimeBilling, and one with neither
            // gives Service. An Item layout gives Item for every line.
            if (EnterSalesLayoutType == LayoutType.TimeBilling || (EnterSalesLayoutType != LayoutType.Item && line.ActivityId.HasValue))
            {
                return LayoutType.TimeBilling;
            }
            return EnterSalesLayoutType == LayoutType.Item || line.ItemId.HasValue ? LayoutType.Item : LayoutType.Service;
        }

        public TSale Source => BusinessObject;

        public override void InjectBusinessObject(TSale businessObject)
        {
            // Clearing the caches first makes the next reads rebuild the lines, freight line and
            // terms from the new record instead of the old one.
            _lines = null;
            _store = null;
            _freightLine = null;
            _creditTerms = null;
            base.InjectBusinessObject(businessObject);
        }

        /// <summary>
        /// Reads SaleLines once and keeps that list, so the line list and the freight line work on
        /// the same list object.
        /// </summary>
        private IList<ISaleLineBase> Store => _store ?? (_store = BusinessObject.SaleLines);

        public UIEnterSalesLineList<TLine> Lines
        {
            get
            {
                if (_lines == null)
                {
                    // The layout is passed as a delegate, so the list reads the current layout
                    // each time it asks rather than the one at creation.
                    _lines = new UIEnterSalesLineList<TLine>(Store, this, () => EnterSalesLayoutType, WrapLine);
                    _lines.ListChanged += (sender, args) => OnTotalsChanged();
                    // Runs only when the list is built: lines without a tax code take the
                    // customer's code if one is set. Unlike the CustomerTaxCode setter, this step
                    // does not check for IUIFinancialLine.
                    foreach (var line in _lines.Where(l => l.TaxCode == null && _customerTaxCode != null))
                    {
                        line.TaxCode = _customerTaxCode;
                    }
                }
                return _lines;
            }
        }

        public IEnumerable<IUIEnterSalesLineBase> GetLines()
        {
            return Lines;
        }

        /// <summary>The lines and the freight, each taxed under its tax code, as the tax information screen lists them.</summary>
        public IEnumerable<IUITaxInfomationListItem> GetListItems()
        {
            // When there is no freight line, the null cast is filtered out by Where, leaving only
            // the lines.
            return Lines.Concat(new[] { (TLine)GetFreightLine() }).Where(l => l != null);
        }

        public IUIEnterSalesLineBase GetFreightLine()
        {
            if (_freightLine == null)
            {
                // Only the first stored freight line is used. When none is found, null is returned
                // and the store is searched again on the next call.
                var stored = Store.FirstOrDefault(l => l.LineType == EnterSalesLineTypes.Freight);
                if (stored != null)
                {
                    _freightLine = Attach(WrapLine(stored));
                }
            }
            return _freightLine;
        }

        /// <summary>Gives the sale a freight line, the one it has already or the one given, kept after the other lines.</summary>
        public void MakeFreightLine(ISaleLineBase freightLine)
        {
            // An existing freight line wins: the argument is then ignored and nothing changes.
            if (GetFreightLine() != null)
            {
                return;
            }
            // No default line is built here, so the caller supplies the line, and its line type is
            // kept as given.
            Store.Add(freightLine);
            _freightLine = Attach(WrapLine(freightLine));
            OnTotalsChanged();
        }

        public void RemoveFreightLine()
        {
            // Calling GetFreightLine first wraps a stored freight line that has not yet been
            // loaded, so that one can be removed too.
            if (GetFreightLine() != null)
            {
                Store.Remove(_freightLine.BusinessObject);
                _freightLine = null;
                OnTotalsChanged();
            }
        }

        /// <summary>The freight charged, in the sale's tax basis.</summary>
        public decimal Freight
        {
            get { return ((TLine)GetFreightLine())?.Amount ?? 0; }
            set
            {
                var line = (TLine)GetFreightLine();
                // With no freight line the value is dropped and no event is raised, so a freight
                // line has to exist before a freight amount can be set.
                if (line != null)
                {
                    line.Amount = value;
                    OnTotalsChanged();
                }
            }
        }

        public UITaxCode FreightTaxCode
        {
            get { return ((TLine)GetFreightLine())?.TaxCode; }
            set
            {
                // As with Freight, without a freight line the tax code is dropped and no event is
                // raised.
                var line = (TLine)GetFreightLine();
                if (line != null)
                {
                    line.TaxCode = value;
                    OnPropertyChanged(nameof(FreightTaxCode));
                    OnTotalsChanged();
                }
            }
        }

        private TLine Attach(TLine line)
        {
            // The context comes first so the line can look up its account and tax code. The parent
            // gives the line the sale's tax setting. Any change on the line then re-announces the
            // totals.
            line.SetContext(Context);
            line.InjectParentUIEvent(this);
            line.PropertyChanged += (sender, args) => OnTotalsChanged();
            return line;
        }

        public decimal Subtotal => Lines.Sum(l => l.Amount) + Freight;

        /// <summary>
        /// Freight's tax is added like any line's. For example, lines of 100 and 50 plus freight of
        /// 10 give a subtotal of 160. If their taxes sum to 16, Amount is 176 when prices are
        /// before tax and 160 when they include it.
        /// </summary>
        public decimal TaxTotal => Lines.Sum(l => l.TaxAmount) + (((TLine)GetFreightLine())?.TaxAmount ?? 0);

        /// <summary>What the sale is for, tax included.</summary>
        public IUIAmount Amount => new UIAmount(IsTaxInclusive ? Subtotal : Subtotal + TaxTotal);

        protected virtual void OnTotalsChanged()
        {
            // All three are raised together, because any line or freight change can move each of
            // them.
            OnPropertyChanged(nameof(Subtotal), true);
            OnPropertyChanged(nameof(TaxTotal), true);
            OnPropertyChanged(nameof(Amount), true);
        }

        public LayoutType EnterSalesLayoutType
        {
            get => BusinessObject.LayoutType;
            set
            {
                BusinessObject.LayoutType = value;
                OnPropertyChanged(nameof(EnterSalesLayoutType));
            }
        }

        public int? CardId => BusinessObject.CardId;

        public UICardLookup Card
        {
            get { return LookupCard(BusinessObject.CardId); }
            set
            {
                BusinessObject.CardId = value?.Id;
                OnPropertyChanged(nameof(Card));
            }
        }

        public void SetCardForAddress(UICardLookup card, bool setAddress)
        {
            if (setAddress && card != null)
            {
                // Uses address 1 of the card passed in, not the sale's stored card, so it works
                // before Card is set; it does not set Card itself.
                SetAddress(1, card.Id);
            }
        }

        /// <summary>Takes the ship-to address from the customer's card: the address of that number (1 to 5).</summary>
        public void SetAddress(int addressNumber)
        {
            SetAddress(addressNumber, BusinessObject.CardId);
        }

        private void SetAddress(int addressNumber, int? cardId)
        {
            ICard card;
            IAddress address = null;
            // Any missing link leaves the address empty: no card id, no context, no such card, no
            // address list, or no entry for that number.
            if (cardId.HasValue && Context != null && Context.TryGetReferenceObject(cardId.Value, out card) && card.Addresses != null)
            {
                card.Addresses.TryGetValue(addressNumber, out address);
            }
            // Lays out the street, then city, state and postal code joined by spaces, then the
            // country, one per line, dropping empty parts. Street S, city C, empty state, postal
            // code P and empty country give two lines: S and C P.
            Address = address == null ? string.Empty : string.Join(Environment.NewLine, new[] { address.Street, string.Join(" ", new[] { address.City, address.State, address.PostalCode }.Where(p => !string.IsNullOrEmpty(p))), address.Country }.Where(p => !string.IsNullOrEmpty(p)));
        }

        public string Address
        {
            get { return BusinessObject.ShipToAddress ?? string.Empty; }
            set { BusinessObject.ShipToAddress = value; OnPropertyChanged(nameof(Address)); }
        }

        public DateTime DateOccurred
        {
            get { return BusinessObject.DateOccurred; }
            // The due date is written to the record before the events are raised, so listeners
            // read a record that already matches.
            set { BusinessObject.DateOccurred = value; KeepDueDate(); OnPropertyChanged(nameof(DateOccurred)); OnPropertyChanged(nameof(DueDate)); }
        }

        public string EventId
        {
            get { return BusinessObject.InvoiceNumber; }
            set { BusinessObject.InvoiceNumber = value; OnPropertyChanged(nameof(EventId)); }
        }

        public string CustomerPO
        {
            get { return BusinessObject.CustomerPO; }
            set { BusinessObject.CustomerPO = value; OnPropertyChanged(nameof(CustomerPO)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        /// <summary>Replaces the memo while it is empty or still the default it last took.</summary>
        public string DefaultMemo
        {
            set
            {
                // Example: an empty memo with default A becomes A. Once the memo is typed as B, a
                // new default C leaves B in place but is still remembered.
                if (string.IsNullOrEmpty(Memo) || Memo == _defaultMemo)
                {
                    Memo = value;
                }
                _defaultMemo = value;
            }
        }

        public string Comment
        {
            get { return BusinessObject.Comment; }
            set { BusinessObject.Comment = value; OnPropertyChanged(nameof(Comment)); }
        }

        /// <summary>The customer's own tax code, which every line takes while it is set.</summary>
        public UITaxCode CustomerTaxCode
        {
            get { return _customerTaxCode; }
            set
            {
                _customerTaxCode = value;
                if (value != null)
                {
                    // Only lines that are IUIFinancialLine take the code. Setting null clears the
                    // field but leaves each line's tax code as it is.
                    foreach (var line in Lines.Where(l => l is IUIFinancialLine))
                    {
                        line.TaxCode = value;
                    }
                }
                OnPropertyChanged(nameof(CustomerTaxCode));
            }
        }

        public UIDocumentAction DeliveryStatus
        {
            get { return UIDocumentActionMethods.ConvertDocumentActionToUIDocumentAction(BusinessObject.InvoiceDelivery); }
            set { BusinessObject.InvoiceDelivery = UIDocumentActionMethods.ConvertUIDocumentActionToDocumentAction(value); OnPropertyChanged(nameof(DeliveryStatus)); }
        }

        public UICardLookup SalesPerson
        {
            // Resolved through LookupCard like Card, so it reads null when unset or when the
            // context has no such card.
            get { return LookupCard(BusinessObject.SalesPersonId); }
            set { BusinessObject.SalesPersonId = value?.Id; OnPropertyChanged(nameof(SalesPerson)); }
        }

        public UIShippingMethodLookup ShippingMethod
        {
            get
            {
                IShippingMethodLookup method;
                return BusinessObject.ShippingMethodId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.ShippingMethodId.Value, out method) ? BuildUIObject<IShippingMethodLookup, UIShippingMethodLookup>(method) : null;
            }
            set { BusinessObject.ShippingMethodId = value?.BusinessObject.Id; OnPropertyChanged(nameof(ShippingMethod)); }
        }

        /// <summary>Whether line amounts include tax; changing it keeps each line's amount before tax.</summary>
        public bool IsTaxInclusive
        {
            get { return BusinessObject.IsTaxInclusive; }
            set
            {
                BusinessObject.IsTaxInclusive = value;
                // GetListItems includes the freight line, so freight switches tax basis along with
                // the other lines.
                foreach (TLine line in GetListItems())
                {
                    line.IsTaxExclusive = !value;
                }
                OnPropertyChanged(nameof(IsTaxInclusive));
                OnTotalsChanged();
            }
        }

        public bool IsTaxExclusive => !IsTaxInclusive;

        public bool IsCloning { get; set; }

        public bool IsInEditTemplateMode { get; set; }

        public string LocalizedTaxLabel { get; set; }

        public int? ActivitySlipTransactionId => BusinessObject.ActivitySlipTransactionId;

        public int? CategoryId
        {
            get { return BusinessObject.CategoryId; }
            set { BusinessObject.CategoryId = value; OnPropertyChanged(nameof(CategoryId)); }
        }

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        /// <summary>The sale's terms; setting them takes a copy of the terms given.</summary>
        public UICreditTerms CreditTerms
        {
            get
            {
                if (_creditTerms == null)
                {
                    // Built once per record, around the record's own terms object.
                    _creditTerms = new UICreditTerms(BusinessObject.CreditTerms);
                    // Terms typed on the screen or on its Terms screen move the due date with them.
                    _creditTerms.PropertyChanged += (sender, e) => { KeepDueDate(); OnPropertyChanged(nameof(DueDate)); };
                }
                return _creditTerms;
            }
            set
            {
                // The sale keeps its own terms, the ones its fields show, taking the values given.
                var terms = value?.BusinessObject ?? new Data.CreditTerms();
                // Copying field by field into the existing wrapper keeps its due-date handler
                // attached. A null value copies the defaults of a new Data.CreditTerms.
                CreditTerms.PaymentType = terms.PaymentType;
                CreditTerms.NumberOfDaysForBalanceDue = terms.NumberOfDaysForBalanceDue;
                CreditTerms.NumberOfDaysForDiscount = terms.NumberOfDaysForDiscount;
                CreditTerms.DiscountForEarlyPayment = terms.DiscountForEarlyPayment;
                CreditTerms.ChargeForLatePayment = terms.ChargeForLatePayment;
                OnPropertyChanged(nameof(CreditTerms));
            }
        }

        /// <summary>
        /// Both dates are worked out from the sale date and the current terms each time they are
        /// read.
        /// </summary>
        public DateTime DiscountDate => CreditTerms.DiscountDate(BusinessObject.DateOccurred);

        public DateTime DueDate => CreditTerms.DueDate(BusinessObject.DateOccurred);

        /// <summary>The record is kept due on the day its date and terms give, the day shown.</summary>
        private void KeepDueDate()
        {
            // Only a Data.Sale record has its due date written; other kinds of record are left as
            // they are.
            if (BusinessObject is Data.Sale record)
            {
                record.DueDate = DueDate;
            }
        }

        /// <summary>
        /// Example: an amount of 176 with a 2 percent early payment discount gives 3.52, rounded to
        /// cents using the default to-even midpoint rule.
        /// </summary>
        public IUIAmount DiscountAmount => new UIAmount(Math.Round(Amount.Value * CreditTerms.DiscountForEarlyPayment / 100, 2));

        /// <summary>
        /// Passed through from the terms unchanged.
        /// </summary>
        public decimal MonthFinanceCharge => CreditTerms.ChargeForLatePayment;

        private UICardLookup LookupCard(int? id)
        {
            ICardLookup card;
            // Null when the id is unset, no context is attached, or the context holds no lookup
            // for that id.
            return id.HasValue && Context != null && Context.TryGetLookupObject(id.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null;
        }
    }
}
