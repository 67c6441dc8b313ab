/*
 * Edits a customer payment and spreads it over the customer's sales. Lines is built once and
 * cached. A stored payment or a reversal wraps its own stored lines, while a new payment asks the
 * sales service for the customer's invoices and open orders and gives each one an input line with
 * a fresh posting. SetApplied adds postings to BusinessObject.Lines or removes them, and the
 * finance charge setters use it too. Changing Card strips every line except the finance charge
 * line and drops the cache. OutOfBalanceProxy is the amount received less everything applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A customer payment: who paid, into which account, how much, and how it is applied over the
    /// customer's open invoices and orders (a new payment lists them all; a stored one the ones it
    /// paid), with any finance charge it also pays.
    /// </summary>
    public class UIReceivePaymentEvent : UIBaseTransferEvent, IUIForeignCurrencyTransaction, IUIBasePaymentDetail
    {
        /// <summary>
        /// Filled lazily by BuildLines. It is set to null when the customer changes and at the
        /// start of RefreshLines, so the next read of Lines rebuilds it.
        /// </summary>
        private IList<IUIReceivePaymentEventLine> _lines;
        /// <summary>
        /// The stored line that carries the finance charge. It survives a change of customer and is
        /// put on the payment or taken off through SetApplied.
        /// </summary>
        private IReceivePaymentToSaleEventLine _financeChargeLine;
        /// <summary>
        /// Kept even while no finance charge line is set, so that assigning a line later applies
        /// the amount remembered here.
        /// </summary>
        private decimal _financeCharge;
        private decimal _financeChargeForeign;

        public UIReceivePaymentEvent()
        {
        }

        public UIReceivePaymentEvent(IReceivePaymentEvent businessObject) : base(businessObject)
        {
        }

        public bool IsNew => BusinessObject.IsNew;

        /// <summary>
        /// A negative amount received counts as a reversal, and BuildLines then shows the stored
        /// lines just as it does for a saved payment.
        /// </summary>
        public bool IsReversal => AmountReceived < 0;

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

        public decimal AmountReceived
        {
            get { return BusinessObject.Amount.Value; }
            set
            {
                BusinessObject.Amount.Value = value;
                OnPropertyChanged(nameof(AmountReceived));
                // Also reported because OutOfBalanceProxy is computed from this amount.
                OnPropertyChanged(nameof(OutOfBalanceProxy));
            }
        }

        public decimal AmountReceivedForeign
        {
            get { return BusinessObject.AmountForeign ?? 0; }
            set { BusinessObject.AmountForeign = value; OnPropertyChanged(nameof(AmountReceivedForeign)); }
        }

        /// <summary>
        /// Same value as AmountReceived. Setting it goes through that setter, so the AmountReceived
        /// and OutOfBalanceProxy notices are raised, but none under this property's own name.
        /// </summary>
        public decimal AmountReceivedProxy
        {
            get { return AmountReceived; }
            set { AmountReceived = value; }
        }

        /// <summary>What is received and not applied to an invoice, order or finance charge.</summary>
        public decimal OutOfBalanceProxy => AmountReceived - Lines.Sum(l => l.AppliedAmount) - FinanceCharge;

        public UIDocumentAction ReceiptStatus
        {
            // Converts between UIDocumentAction and DocumentAction by casting the underlying
            // number, so the two enums must keep matching values.
            get { return (UIDocumentAction)BusinessObject.ReceiptStatus; }
            set { BusinessObject.ReceiptStatus = (DocumentAction)value; OnPropertyChanged(nameof(ReceiptStatus)); }
        }

        /// <summary>The account the money goes into.</summary>
        public UIAccount Account
        {
            get
            {
                IAccount account;
                // Null when no account id is set, there is no Context, or the context cannot find
                // the account. A new wrapper is built on every read.
                return BusinessObject.AccountId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        /// <summary>The customer who paid; choosing another lists their open invoices and orders afresh.</summary>
        public UICardLookup Card
        {
            get { return BusinessObject.CardId.HasValue ? BuildLookup<UICardLookup, ICardLookup>(BusinessObject.CardId.Value) : null; }
            set
            {
                // A null value clears the card id. Either way, every line except the finance
                // charge line is removed and the cache is dropped, so Lines next lists the new
                // customer's open sales.
                BusinessObject.CardId = value?.BusinessObject.Id;
                // ToList copies the lines first, so removing from BusinessObject.Lines does not
                // disturb the loop.
                foreach (var line in BusinessObject.Lines.Where(l => l != _financeChargeLine).ToList())
                {
                    BusinessObject.Lines.Remove(line);
                }
                _lines = null;
                OnPropertyChanged(nameof(Card));
                OnPropertyChanged(nameof(Lines));
            }
        }

        public override UICard CardEntity
        {
            get
            {
                ICard card;
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
        }

        public int? ForeignCurrencyId => BusinessObject.ForeignCurrencyId;

        public void SetCurrency(int? currencyId, string currencyCode, decimal exchangeRate)
        {
            // Stores the currency id and the exchange rate on the payment, but reports a change
            // only for ForeignCurrencyId.
            BusinessObject.ForeignCurrencyId = currencyId;
            BusinessObject.CurrencyExchangeRate = exchangeRate;
            OnPropertyChanged(nameof(ForeignCurrencyId));
        }

        public UIPaymentDetails PaymentDetails
        {
            // On first read with no details set, an empty CardPaymentDetails is created and stored
            // on the payment. This read therefore changes the business object, and the details are
            // never missing afterwards.
            get { return BuildUIObject<IPaymentDetails, UIPaymentDetails>(BusinessObject.PaymentBankingDetails ?? (BusinessObject.PaymentBankingDetails = new Data.CardPaymentDetails())); }
            set { BusinessObject.PaymentBankingDetails = value?.BusinessObject; OnPropertyChanged(nameof(PaymentDetails)); }
        }

        IUIObject<IPaymentDetails> IUIBasePaymentDetail.PaymentDetails => PaymentDetails;

        /// <summary>The method of the payment's details; null when none is chosen.</summary>
        public UIPaymentMethod PaymentMethod
        {
            get { return PaymentDetails?.PaymentMethod; }
            set
            {
                // If there are no details, the value is dropped, but the change is still reported.
                var details = PaymentDetails;
                if (details != null)
                {
                    details.PaymentMethod = value;
                }
                OnPropertyChanged(nameof(PaymentMethod));
            }
        }

        public bool UpdateCustomerPaymentDetails { get; set; }

        public bool IsEditPaymentMethodAllowed { get; set; }

        /// <summary>A charge for paying late, made a sale to the customer that this payment pays.</summary>
        public decimal FinanceCharge
        {
            get { return _financeCharge; }
            set
            {
                _financeCharge = value;
                // When a finance charge line is set, the amount is copied to it, and the line is
                // put on the payment when the amount is nonzero and taken off when it is zero. For
                // example, 15 puts the line on carrying 15, and 0 takes it off.
                if (_financeChargeLine != null)
                {
                    _financeChargeLine.Amount.Value = value;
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
                    // The foreign amount is stored on the line only for a foreign-currency
                    // payment. Otherwise the line's foreign amount is cleared to null.
                    _financeChargeLine.AmountForeign = ForeignCurrencyId.HasValue ? value : (decimal?)null;
                }
                OnPropertyChanged(nameof(FinanceChargeForeign));
            }
        }

        public IReceivePaymentToSaleEventLine FinanceChargeLine
        {
            get { return _financeChargeLine; }
            set
            {
                // Takes the old line off the payment first. Assigning FinanceCharge to itself then
                // copies the remembered amount onto the new line and applies it if the amount is
                // nonzero.
                SetApplied(_financeChargeLine, false);
                _financeChargeLine = value;
                FinanceCharge = _financeCharge;
            }
        }

        /// <summary>What a payment in another currency gains or loses against the invoices it pays, in the file's currency.</summary>
        public decimal GainOrLossAmount { get; set; }

        /// <summary>
        /// Built on first read and reused until the customer changes or RefreshLines runs.
        /// </summary>
        public IList<IUIReceivePaymentEventLine> Lines => _lines ?? (_lines = BuildLines());

        /// <summary>Lists the customer's open invoices and orders afresh, keeping the amounts entered on the given ones.</summary>
        public void RefreshLines(IList<IUIReceivePaymentEventLine> linesWithAmounts)
        {
            // Dropping the cache first makes the Lines reads below build a new set. Each entered
            // line is matched by SaleId and LineType, and its amounts and discounts are copied
            // across. For example, an entry with 50 applied to invoice 12 sets 50 on the new line
            // for invoice 12. Entries with no match are skipped.
            _lines = null;
            foreach (var entered in linesWithAmounts)
            {
                var line = Lines.FirstOrDefault(l => l.SaleId == entered.SaleId && l.LineType == entered.LineType);
                if (line != null)
                {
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
            // Null without a context, or when the context has no lookup object for the id.
            return Context != null && Context.TryGetLookupObject(id, out lookup) ? BuildUIObject<TLookup, TUI>(lookup) : null;
        }

        /// <summary>Puts the stored line on the payment, or takes it off, as it applies an amount or not.</summary>
        internal void SetApplied(IReceivePaymentEventLineBase line, bool applied)
        {
            // A null line is ignored, which covers the case of no finance charge line.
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
            OnPropertyChanged(nameof(OutOfBalanceProxy));
        }

        private IList<IUIReceivePaymentEventLine> BuildLines()
        {
            // Without a context nothing can be looked up, so the list is empty and Lines caches
            // that empty list.
            if (Context == null)
            {
                return new List<IUIReceivePaymentEventLine>();
            }
            if (!IsNew || IsReversal)
            {
                // Stored lines are wrapped by kind: sale order lines as order lines, and every
                // other line as a sale event line, which the cast assumes it is.
                return BusinessObject.Lines.Select(l => l is IReceivePaymentToSaleOrderLine
                    ? (IUIReceivePaymentEventLine)new UIReceivePaymentToSaleOrderLine((IReceivePaymentToSaleOrderLine)l, Context)
                    : new UIReceivePaymentToSaleEventLine((IReceivePaymentToSaleEventLine)l, Context)).ToList();
            }
            var lines = new List<IUIReceivePaymentEventLine>();
            // A new payment with no customer has nothing to list.
            if (BusinessObject.CardId == null)
            {
                return lines;
            }
            var sales = Context.CreateService<IPresentationSalesService>();
            var payments = Context.CreateService<IIntReceivePaymentEventService>();
            // The receivables and collected-deposits accounts come from the default account
            // settings. Either one is null when that setting is missing.
            var receivables = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.TradeDebtors)?.AccountId;
            var deposits = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CollectedDeposits)?.AccountId;
            // Lists every invoice summary first, then only the orders whose balance is nonzero.
            var open = sales.GetSaleInvoiceSummary(BusinessObject.CardId).Concat(sales.GetSaleOrderSummary(BusinessObject.CardId).Where(o => o.BalanceDue != 0));
            foreach (var sale in open)
            {
                var line = new UIReceivePaymentEventLineInput(sale, Context);
                // Each input line is linked back to this payment and given a new posting. Orders
                // post to the deposits account with SaleOrderId set, and invoices post to
                // receivables with SaleEventId set. BuildLines does not add the posting to
                // BusinessObject.Lines.
                line.InjectParentEvent(this);
                if (line.LineType == SaleRegisterType.Order)
                {
                    var posting = payments.GetNewSaleOrderLine();
                    posting.SaleOrderId = sale.Id;
                    posting.AccountId = deposits;
                    line.InjectNewSaleLine(posting);
                }
                else
                {
                    var posting = payments.GetNewSaleEventLine();
                    posting.SaleEventId = sale.Id;
                    posting.AccountId = receivables;
                    line.InjectNewSaleLine(posting);
                }
                lines.Add(line);
            }
            return lines;
        }
    }
}
