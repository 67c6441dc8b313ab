/*
 * Holds a customer credit settlement for editing: it wraps the stored event, keeps the credit
 * amounts, finance charge and currency code on itself, and builds the lines the credit is applied
 * over. A new settlement lists the customer's open invoices and orders as input rows; a stored one
 * wraps its stored lines as applied rows. Stored lines join or leave BusinessObject.Lines only
 * through SetApplied, so the event ends up holding just the lines with a nonzero amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A customer's credit applied to their sales: the sale holding the credit, how much of it
    /// there is, and how it is applied over the customer's open invoices and orders (a new
    /// settlement lists them all; a stored one the ones it applied to).
    /// </summary>
    public class UISettleSaleReturnEvent : UIEntity<ISettleSaleReturnEvent>
    {
        private IList<IUISettleSaleReturnEventLine> _lines;
        private ISettleSaleReturnToSaleEventLine _financeChargeLine;
        private decimal _financeCharge;
        private decimal _creditAmount;
        private decimal _creditAmountForeign;

        public UISettleSaleReturnEvent()
        {
        }

        public UISettleSaleReturnEvent(ISettleSaleReturnEvent businessObject) : base(businessObject)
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

        /// <summary>The receivables account the credit is held in.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Null when the event has no account, there is no context, or the lookup fails;
                // built anew on each read.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }

        public UICardLookup Card
        {
            get
            {
                ICardLookup card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null;
            }
        }

        /// <summary>The sale holding the credit.</summary>
        public ISaleEvent LinkedSale { get; set; }

        public decimal CreditAmount
        {
            get { return _creditAmount; }
            set { _creditAmount = value; OnPropertyChanged(nameof(CreditAmount)); }
        }

        public decimal CreditAmountForeign
        {
            get { return _creditAmountForeign; }
            set { _creditAmountForeign = value; OnPropertyChanged(nameof(CreditAmountForeign)); }
        }

        public int? ForeignCurrencyId
        {
            get { return BusinessObject.ForeignCurrencyId; }
            set { BusinessObject.ForeignCurrencyId = value; OnPropertyChanged(nameof(ForeignCurrencyId)); }
        }

        /// <summary>
        /// Kept on this object only, unlike ForeignCurrencyId, which is read from and written to
        /// the stored event.
        /// </summary>
        public string ForeignCurrencyCode { get; set; }

        public decimal? CurrencyExchangeRate
        {
            get { return BusinessObject.CurrencyExchangeRate; }
            set { BusinessObject.CurrencyExchangeRate = value; OnPropertyChanged(nameof(CurrencyExchangeRate)); }
        }

        /// <summary>
        /// Foreign whenever a currency id is set, whatever the code or rate.
        /// </summary>
        public bool IsForeign => ForeignCurrencyId.HasValue;

        public bool IsReversal => BusinessObject.Amount.Value < 0;

        /// <summary>A charge for paying late, made a sale to the customer that this credit pays.</summary>
        public decimal FinanceCharge
        {
            get { return _financeCharge; }
            // Writes the charge to the finance-charge line, if any, and keeps that line on the
            // event only while the charge is nonzero.
            set
            {
                _financeCharge = value;
                if (_financeChargeLine != null)
                {
                    _financeChargeLine.Amount.Value = value;
                    SetApplied(_financeChargeLine, value != 0);
                }
                OnPropertyChanged(nameof(FinanceCharge));
            }
        }

        public ISettleSaleReturnToSaleEventLine FinanceChargeLine
        {
            get { return _financeChargeLine; }
            // Detaches the old line before switching, then re-sends the current charge so the new
            // line picks it up. For example, a charge of 15 set earlier lands on the new line and
            // puts it on the event.
            set
            {
                SetApplied(_financeChargeLine, false);
                _financeChargeLine = value;
                FinanceCharge = _financeCharge;
            }
        }

        /// <summary>
        /// With no card on a new settlement, each read returns a new empty list and nothing is
        /// cached. After that the first build is kept, so later card changes don't refresh it.
        /// </summary>
        public IList<IUISettleSaleReturnEventLine> Lines => IsNew && BusinessObject.CardId == null ? new List<IUISettleSaleReturnEventLine>() : _lines ?? (_lines = BuildLines());

        /// <summary>Puts the stored line on the settlement, or takes it off, as it applies an amount or not.</summary>
        internal void SetApplied(ISettleSaleReturnEventLineBase line, bool applied)
        {
            if (line == null)
            {
                return;
            }
            // Removing an absent line changes nothing, and the Contains check keeps this method
            // from adding a line twice.
            if (!applied)
            {
                BusinessObject.Lines.Remove(line);
            }
            else if (!BusinessObject.Lines.Contains(line))
            {
                BusinessObject.Lines.Add(line);
            }
        }

        private IList<IUISettleSaleReturnEventLine> BuildLines()
        {
            if (Context == null)
            {
                return new List<IUISettleSaleReturnEventLine>();
            }
            // Only stored settlements show their stored lines; a new one lists open sales even
            // when its amount is negative.
            if (!IsNew)
            {
                return BusinessObject.Lines.Select(l => (IUISettleSaleReturnEventLine)new UISettleSaleReturnAppliedLine(l, Context)).ToList();
            }
            var sales = Context.CreateService<IPresentationSalesService>();
            // Invoice summaries of the card are taken as returned, while orders are kept only when
            // their balance due is not zero, so an order with a negative balance is listed too.
            var open = sales.GetSaleInvoiceSummary(BusinessObject.CardId).Concat(sales.GetSaleOrderSummary(BusinessObject.CardId).Where(o => o.BalanceDue != 0));
            return open.Select(s => (IUISettleSaleReturnEventLine)new UISettleSaleReturnEventLineInput(s, Context)).ToList();
        }
    }
}
