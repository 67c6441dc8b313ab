/*
 * Holds a supplier debit settlement for editing: it wraps the stored event, keeps the debit
 * amounts and finance charge on itself, and builds the lines the debit is applied over. A new
 * settlement lists the supplier's open bills and orders as input rows; a stored one or a reversal
 * wraps its stored lines as applied rows. Stored lines join or leave BusinessObject.Lines only
 * through SetApplied, which the input rows and the finance-charge setters call as amounts change.
 * As a result, the event ends up holding just the lines with a nonzero amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A supplier's debit applied to their bills and orders: the bill holding the debit, how much
    /// of it there is, and how it is applied over the supplier's open bills and orders (a new
    /// settlement lists them all; a stored one the ones it applied to).
    /// </summary>
    public class UISettlePurchaseReturnEvent : UIEntity<ISettlePurchaseReturnEvent>
    {
        /// <summary>
        /// Built on the first read of Lines once a card is set, then reused.
        /// </summary>
        private IList<IUISettlePurchaseReturnEventLine> _lines;
        private ISettlePurchaseReturnToPurchaseEventLine _financeChargeLine;
        private decimal _financeCharge;
        private decimal _debitAmount;
        private decimal _debitAmountForeign;

        public UISettlePurchaseReturnEvent()
        {
        }

        public UISettlePurchaseReturnEvent(ISettlePurchaseReturnEvent businessObject) : base(businessObject)
        {
        }

        public string EventId => BusinessObject.EventId;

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

        /// <summary>The payables account the debit is held in.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Null when the event has no account, there is no context, or the lookup fails; a
                // new UIAccount is built on each read.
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

        public UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        /// <summary>The bill holding the debit.</summary>
        public IPurchaseEvent LinkedPurchase { get; set; }

        public decimal DebitAmount
        {
            get { return _debitAmount; }
            set { _debitAmount = value; OnPropertyChanged(nameof(DebitAmount)); }
        }

        public decimal DebitAmountForeign
        {
            get { return _debitAmountForeign; }
            set { _debitAmountForeign = value; OnPropertyChanged(nameof(DebitAmountForeign)); }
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

        public bool IsForeignPayment => BusinessObject.IsForeignPayment;

        /// <summary>
        /// A negative stored amount marks a reversal; a new reversal shows its stored lines instead
        /// of the open bills.
        /// </summary>
        public bool IsReversal => BusinessObject.Amount.Value < 0;

        /// <summary>A charge for paying late, made a bill from the supplier that this debit pays.</summary>
        public decimal FinanceCharge
        {
            get { return _financeCharge; }
            // Writes the charge to the finance-charge line, if there is one. That line is added to
            // the event for a nonzero charge and taken off for zero. Example: setting 15 puts the
            // line on with amount 15; setting 0 afterwards takes it off.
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

        public decimal FinanceChargeForeign { get; set; }

        public ISettlePurchaseReturnToPurchaseEventLine FinanceChargeLine
        {
            get { return _financeChargeLine; }
            // Takes the old line off the event first, then pushes the current charge onto the new
            // line through FinanceCharge. Example: a charge of 15 set before any line exists lands
            // on the line when it is assigned.
            set
            {
                SetApplied(_financeChargeLine, false);
                _financeChargeLine = value;
                FinanceCharge = _financeCharge;
            }
        }

        /// <summary>
        /// A new settlement with no card gets a fresh empty list on every read and nothing is
        /// cached. Once a card is set, the list is built and kept, so a later card change does not
        /// rebuild it.
        /// </summary>
        public IList<IUISettlePurchaseReturnEventLine> Lines => IsNew && BusinessObject.CardId == null ? new List<IUISettlePurchaseReturnEventLine>() : _lines ?? (_lines = BuildLines());

        /// <summary>Puts the stored line on the settlement, or takes it off, as it applies an amount or not.</summary>
        internal void SetApplied(ISettlePurchaseReturnEventLineBase line, bool applied)
        {
            // A missing line, such as no finance-charge line yet, is ignored.
            if (line == null)
            {
                return;
            }
            // Removing a line that isn't on the event leaves the list unchanged, and the Contains
            // check keeps this method from adding a line twice.
            if (!applied)
            {
                BusinessObject.Lines.Remove(line);
            }
            else if (!BusinessObject.Lines.Contains(line))
            {
                BusinessObject.Lines.Add(line);
            }
        }

        private IList<IUISettlePurchaseReturnEventLine> BuildLines()
        {
            // Without a context there is nothing to look up, so the list is empty.
            if (Context == null)
            {
                return new List<IUISettlePurchaseReturnEventLine>();
            }
            if (!IsNew || IsReversal)
            {
                return BusinessObject.Lines.Select(l => (IUISettlePurchaseReturnEventLine)new UISettlePurchaseReturnAppliedLine(l, Context)).ToList();
            }
            // Asks the purchases service for every register entry of the card up to
            // DateTime.MaxValue. It keeps only bills and orders that still have a positive balance
            // due.
            var open = Context.CreateService<IPresentationPurchasesService>().GetAllPurchaseRegisterSummary(BusinessObject.CardId, null, DateTime.MaxValue)
                .Where(p => (p.PurchaseType == PurchaseRegisterType.Bill || p.PurchaseType == PurchaseRegisterType.Order) && p.BalanceDue > 0);
            return open.Select(p => (IUISettlePurchaseReturnEventLine)new UISettlePurchaseReturnEventLineInput(p, Context)).ToList();
        }
    }
}
