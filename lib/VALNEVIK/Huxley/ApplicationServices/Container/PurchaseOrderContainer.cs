/*
 * Mutable state for a purchase order: supplier and currency, the order and its template, reset
 * parameters, a receive-item event with reversal flags, a converted sales customer, bank and
 * electronic payment account ids, compliance region, paid amounts and order item lines.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PurchaseOrderContainer : IPurchaseOrderContainer
    {
        public ISupplier SelectedSupplier { get; set; }
        public ICurrency SupplierAssingedCurrency { get; set; }
        public bool? IsMultiLocationExists { get; set; }
        public string NextEventId { get; set; }
        public string NextMiscEventId { get; set; }
        public IPurchaseOrder PurchaseOrder { get; set; }
        public IPurchaseOrderTemplate TemplateSource { get; set; }
        public IPurchaseOrderResetParameters ResetParameters { get; set; }
        public IReceiveItemEvent ReceiveItemEvent { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public int ActionId { get; set; }
        public bool IsPurchaseOrderPayment { get; set; }
        public bool IsReceiveItemReversal { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from a known false, unlike IsReceiveItemReversal beside
        /// it.
        /// </summary>
        public bool? IsReceiveItemHasReversal { get; set; }
        public ICustomer ConvertedSalesCustomerId { get; set; }
        public bool IsBankAccount { get; set; }
        public int BankAccountId { get; set; }
        public int ElectronicPaymentAccountId { get; set; }
        public ComplianceRegion ComplianceRegion { get; set; }
        public string SpendMoney_AutoStatementText { get; set; }
        /// <summary>
        /// Paid amounts default to zero; accounts are held here only as integer ids.
        /// </summary>
        public decimal PaidToday { get; set; }
        public decimal PaidTodayForeign { get; set; }
        /// <summary>
        /// Starts as an empty list, so lines can be added without a null check.
        /// </summary>
        public List<PurchaseOrderItemLineContainer> PurchaseOrderItemLines { get; set; } = new List<PurchaseOrderItemLineContainer>();
    }
}
