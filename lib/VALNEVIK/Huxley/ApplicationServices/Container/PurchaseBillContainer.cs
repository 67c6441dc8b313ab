/*
 * Mutable state for a purchase bill: the supplier and its currency, the purchase event and any
 * template, reset parameters, a source order or quote, reversal and receive-item links, bank and
 * electronic payment account ids, paid amounts and totals, and item line containers. Only
 * IsFinanciallyEditable starts true; other flags start false, numbers zero and references null,
 * including the item line list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PurchaseBillContainer : IPurchaseBillContainer
    {
        public ISupplier SelectedSupplier { get; set; }
        public ICurrency SupplierAssingedCurrency { get; set; }
        /// <summary>
        /// Three-valued, so null stays distinct from a known false.
        /// </summary>
        public bool? IsMultiLocationExists { get; set; }
        public string NextEventId { get; set; }
        public string NextMiscEventId { get; set; }
        public IPurchaseEvent PurchaseEvent { get; set; }
        public IPurchaseEventTemplate TemplateSource { get; set; }
        public IPurchaseEventResetParameters ResetParameters { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public int ActionId { get; set; }
        public bool IsFinanciallyEditable { get; set; } = true;
        public bool IsReconciled { get; set; }
        public bool HasBackOrderLink { get; set; }
        public ICardLookup CreateFromCard { get; set; }
        public IPurchaseOrder ConvertedFromOrder { get; set; }
        public IPurchaseQuote ConvertedFromQuote { get; set; }
        public IPurchaseEvent ReversedPurchaseEvent { get; set; }
        public IReceiveItemEvent ReceiveItemEvent { get; set; }
        public ComplianceRegion ComplianceRegion { get; set; }
        public int BankAccountId { get; set; }
        public int ElectronicPaymentsAccountId { get; set; }
        public bool IsBankAccount { get; set; }
        public bool IsReversal { get; set; }
        public bool IsTaxInclusive { get; set; }
        /// <summary>
        /// PaidToday and PaidTodayForeign are plain decimals defaulting to zero, while the three
        /// totals after them are nullable, so an absent total is null rather than zero.
        /// </summary>
        public decimal PaidToday { get; set; }
        public decimal PaidTodayForeign { get; set; }
        public decimal? TotalPaymentTowardsOrderInLocal { get; set; }
        public decimal? DiscountLinesTotal { get; set; }
        public decimal? MigratedGainLoss { get; set; }
        public string SpendMoneyAutoStatementText { get; set; }
        public string OcrAbn { get; set; }
        /// <summary>
        /// Starts null, so a caller must assign a list before adding item lines.
        /// </summary>
        public List<PurchaseEventItemLineContainer> PurchaseEventItemLines { get; set; }
    }
}
