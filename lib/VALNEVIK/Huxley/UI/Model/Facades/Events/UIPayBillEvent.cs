/*
 * Models a supplier payment over a business object. Setters write through to the object and raise
 * change notifications. Lines are built lazily and cached in _lines. A stored payment, or a
 * reversal, shows its stored lines, leaving out the finance-charge line. A new payment lists the
 * supplier's orders and open bills as input lines, each holding a fresh posting line. Input lines,
 * and the finance charge, call SetApplied, which puts their posting on the business object only
 * while it carries a non-zero amount. Changing the card or IncludeClosedLines, or calling
 * RefreshLines, clears the cache so that the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A supplier payment: to whom, out of which account, how much, and how it is applied over the
    /// supplier's open bills and orders (a new payment lists them all; a stored one the ones it
    /// paid), with any finance charge it also pays.
    /// </summary>
    public class UIPayBillEvent : UIEntity<IPayBillEvent>, IUIForeignCurrencyTransaction, VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases.UIPurchasesEvent
    {
        /// <summary>
        /// Cached UI lines; null means the next read of Lines rebuilds them through BuildLines.
        /// </summary>
        private IList<IUIPayBillEventLine> _lines;
        /// <summary>
        /// The stored line that carries the finance charge. It is left out of Lines and kept on the
        /// payment when the card changes.
        /// </summary>
        private IPayBillToPurchaseEventLine _financeChargeLine;
        /// <summary>
        /// Kept even when no finance-charge line is set, so a line set later picks up the amount.
        /// </summary>
        private decimal _financeCharge;
        private decimal _financeChargeForeign;
        /// <summary>
        /// Held here always, but written to the business object only for a foreign payment.
        /// </summary>
        private decimal _amountPaidForeign;
        private bool _includeClosedLines;

        public UIPayBillEvent()
        {
        }

        public UIPayBillEvent(IPayBillEvent businessObject) : base(businessObject)
        {
        }

        public bool IsNew => BusinessObject.IsNew;

        /// <summary>
        /// A negative amount marks a reversal, and BuildLines then shows the stored lines even on a
        /// new payment.
        /// </summary>
        public bool IsReversal => AmountPaid < 0;

        public bool IsForeignPayment => ForeignCurrencyId.HasValue;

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

        public decimal AmountPaid
        {
            get { return BusinessObject.Amount.Value; }
            set
            {
                BusinessObject.Amount.Value = value;
                OnPropertyChanged(nameof(AmountPaid));
                // OutOfBalance is derived from AmountPaid, so it is notified too.
                OnPropertyChanged(nameof(OutOfBalance));
            }
        }

        public decimal AmountPaidForeign
        {
            get { return _amountPaidForeign; }
            // With no foreign currency the business object's foreign amount is set to null, while
            // this field keeps the value entered.
            set { _amountPaidForeign = value; BusinessObject.AmountForeign = IsForeignPayment ? value : (decimal?)null; OnPropertyChanged(nameof(AmountPaidForeign)); }
        }

        /// <summary>What is paid and not applied to a bill, order or finance charge.</summary>
        public decimal OutOfBalance => AmountPaid - Lines.Sum(l => l.AppliedAmount) - FinanceCharge;

        /// <summary>
        /// Same as OutOfBalance, worked in the foreign amounts.
        /// </summary>
        public decimal OutOfBalanceForeign => AmountPaidForeign - Lines.Sum(l => l.AppliedAmountForeign) - FinanceChargeForeign;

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

        public string Address
        {
            get { return BusinessObject.Address; }
            set { BusinessObject.Address = value; OnPropertyChanged(nameof(Address)); }
        }

        public string StatementText
        {
            get { return BusinessObject.StatementText; }
            set { BusinessObject.StatementText = value; OnPropertyChanged(nameof(StatementText)); }
        }

        public string ReferenceNZ
        {
            get { return BusinessObject.ReferenceNZ; }
            set { BusinessObject.ReferenceNZ = value; OnPropertyChanged(nameof(ReferenceNZ)); }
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

        /// <summary>The account the money is paid out of.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Returns null when there is no account id, no context, or no reference object for
                // the id.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        /// <summary>The supplier paid; choosing another lists their open bills and orders afresh.</summary>
        public UICardLookup Card
        {
            // Returns null when there is no card id, or when the lookup fails.
            get { return BusinessObject.CardId.HasValue ? BuildLookup<UICardLookup, ICardLookup>(BusinessObject.CardId.Value) : null; }
            set
            {
                BusinessObject.CardId = value?.BusinessObject.Id;
                // ToList copies the matching lines first, so removing them does not change the
                // collection being enumerated; only the finance-charge line stays.
                foreach (var line in BusinessObject.Lines.Where(l => l != _financeChargeLine).ToList())
                {
                    BusinessObject.Lines.Remove(line);
                }
                // Clearing the cache makes the next read list the new supplier's purchases; the
                // Lines notification tells bound views to re-read.
                _lines = null;
                OnPropertyChanged(nameof(Card));
                OnPropertyChanged(nameof(Lines));
            }
        }

        /// <summary>
        /// The explicit interface member returns the full card entity rather than the lookup.
        /// </summary>
        UICard VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases.UIPurchasesEvent.Card => CardEntity;

        public UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        /// <summary>
        /// Returns null when there is no card, or when the card is not a supplier.
        /// </summary>
        public ISupplierBuyingDetails SupplierBuyingDetails => (CardEntity?.BusinessObject as ISupplier)?.BuyingDetails;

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

        /// <summary>
        /// Each value goes through its property, so each one raises its own notification.
        /// </summary>
        public void SetCurrency(int? currencyId, string currencyCode, decimal exchangeRate)
        {
            ForeignCurrencyId = currencyId;
            ForeignCurrencyCode = currencyCode;
            CurrencyExchangeRate = exchangeRate;
        }

        /// <summary>Whether bills already paid in full are listed too; changing it lists the bills afresh.</summary>
        public bool IncludeClosedLines
        {
            get { return _includeClosedLines; }
            // The flag is set first. Lines is still the old cached list at this point, so the
            // lines with entered amounts are taken from it. RefreshLines then rebuilds the list
            // under the new flag and copies those amounts back.
            set { _includeClosedLines = value; RefreshLines(Lines.Where(l => l.AppliedAmount != 0 || l.AppliedAmountForeign != 0).ToList()); }
        }

        /// <summary>A charge for paying late, made a bill from the supplier that this payment pays.</summary>
        public decimal FinanceCharge
        {
            get { return _financeCharge; }
            set
            {
                _financeCharge = value;
                // Without a finance-charge line the amount is only held here; the
                // FinanceChargeLine setter applies it later.
                if (_financeChargeLine != null)
                {
                    _financeChargeLine.Amount.Value = value;
                    // A zero charge takes the line off the payment, and a non-zero charge puts it
                    // on.
                    SetApplied(_financeChargeLine, value != 0);
                }
                OnPropertyChanged(nameof(FinanceCharge));
            }
        }

        public decimal FinanceChargeForeign
        {
            get { return _financeChargeForeign; }
            set
            {
                _financeChargeForeign = value;
                if (_financeChargeLine != null)
                {
                    // In the file's own currency the foreign amount is stored as null.
                    _financeChargeLine.AmountForeign = IsForeignPayment ? value : (decimal?)null;
                }
                OnPropertyChanged(nameof(FinanceChargeForeign));
            }
        }

        public IPayBillToPurchaseEventLine FinanceChargeLine
        {
            get { return _financeChargeLine; }
            set
            {
                // The previous line is taken off the payment before it is replaced; SetApplied
                // ignores a null line.
                SetApplied(_financeChargeLine, false);
                _financeChargeLine = value;
                // Reassigning the held charge writes it to the new line and puts that line on the
                // payment if the charge is non-zero.
                FinanceCharge = _financeCharge;
            }
        }

        /// <summary>What a payment in another currency gains or loses against the bills it pays, in the file's currency.</summary>
        public decimal GainOrLossAmount { get; set; }

        /// <summary>
        /// The list is cached until the Card setter, the IncludeClosedLines setter or RefreshLines
        /// clears it.
        /// </summary>
        public IList<IUIPayBillEventLine> Lines => _lines ?? (_lines = BuildLines());

        /// <summary>Lists the supplier's open bills and orders afresh, keeping the amounts entered on the given ones.</summary>
        public void RefreshLines(IList<IUIPayBillEventLine> linesWithAmounts)
        {
            // Clearing the cache first makes the read of Lines below rebuild from the purchase
            // register.
            _lines = null;
            foreach (var entered in linesWithAmounts)
            {
                // Both the id and the type must match. An entered line with no match in the new
                // list loses its amounts.
                var line = Lines.FirstOrDefault(l => l.PurchaseId == entered.PurchaseId && l.LineType == entered.LineType);
                if (line != null)
                {
                    // The setters write the amount through to each line's payment line. On a new
                    // payment this also puts that posting on the payment.
                    line.AppliedAmount = entered.AppliedAmount;
                    line.AppliedAmountForeign = entered.AppliedAmountForeign;
                    line.DiscountAmount = entered.DiscountAmount;
                    line.DiscountAmountForeign = entered.DiscountAmountForeign;
                }
            }
            OnPropertyChanged(nameof(Lines));
        }

        public TUI BuildLookup<TUI, TLookup>(int id) where TLookup : class, ILookupKey where TUI : UIObject<TLookup>
        {
            TLookup lookup;
            // Returns null when there is no context, or when the id has no lookup row.
            return Context != null && Context.TryGetLookupObject(id, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }

        /// <summary>Puts the stored line on the payment, or takes it off, as it applies an amount or not.</summary>
        internal void SetApplied(IPayBillEventLineBase line, bool applied)
        {
            // The guard lets callers pass a finance-charge line or a posting that is not set yet.
            if (line == null)
            {
                return;
            }
            if (!applied)
            {
                BusinessObject.Lines.Remove(line);
            }
            else if (!BusinessObject.Lines.Contains(line))
            {
                BusinessObject.Lines.Add(line);
            }
            OnPropertyChanged(nameof(OutOfBalance));
        }

        private IList<IUIPayBillEventLine> BuildLines()
        {
            // Without a context nothing can be looked up. The empty list returned here is cached
            // by Lines until something clears it.
            if (Context == null)
            {
                return new List<IUIPayBillEventLine>();
            }
            // Stored payments and reversals show exactly their stored lines. The finance-charge
            // line is left out because FinanceCharge covers it.
            if (!IsNew || IsReversal)
            {
                // Any line that is not an order line is cast as a bill line; a line of another
                // type would throw InvalidCastException here.
                return BusinessObject.Lines.Where(l => l != _financeChargeLine).Select(l => l is IPayBillToPurchaseOrderLine
                    ? (IUIPayBillEventLine)new UIPayBillToPurchaseOrderLine((IPayBillToPurchaseOrderLine)l, Context)
                    : new UIPayBillToPurchaseEventLine((IPayBillToPurchaseEventLine)l, Context)).ToList();
            }
            var lines = new List<IUIPayBillEventLine>();
            // With no supplier there is nothing to list, and the empty list stays cached until a
            // card is set.
            if (BusinessObject.CardId == null)
            {
                return lines;
            }
            var payments = Context.CreateService<IIntPayBillEventService>();
            // Null when no default account is set for that type; the postings then carry no
            // account.
            var payables = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.TradeCreditorsAccount)?.AccountId;
            var deposits = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.DepositsPaidAccount)?.AccountId;
            // Orders are always listed. Bills are listed only with a positive balance due, unless
            // IncludeClosedLines is set, and the list is sorted oldest first.
            var purchases = Context.CreateService<IPresentationPurchasesService>().GetAllPurchaseRegisterSummary(BusinessObject.CardId, null, DateTime.MaxValue)
                .Where(p => p.PurchaseType == PurchaseRegisterType.Order || (p.PurchaseType == PurchaseRegisterType.Bill && (IncludeClosedLines || p.BalanceDue > 0)))
                .OrderBy(p => p.Date);
            foreach (var purchase in purchases)
            {
                var line = new UIPayBillEventLineInput(purchase, Context);
                // The parent is set before the posting is injected so that the injection can reach
                // SetApplied. With an applied amount of 0, the posting stays off the payment.
                line.InjectParentEvent(this);
                if (line.LineType == PurchaseRegisterType.Order)
                {
                    var posting = payments.GetNewOrderLine();
                    posting.PurchaseOrderId = purchase.Id;
                    // Order payments post to the deposits-paid default account, and bill payments
                    // to the trade-creditors account.
                    posting.AccountId = deposits;
                    line.InjectNewPurchaseLine(posting);
                }
                else
                {
                    var posting = payments.GetNewEventLine();
                    posting.PurchaseEventId = purchase.Id;
                    posting.AccountId = payables;
                    line.InjectNewPurchaseLine(posting);
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
