/*
 * Mutable state for receiving items against a purchase order: supplier and currency as entity and
 * as lookup, the order and receive-item event, new receive lines with a separate freight line,
 * bank and electronic payment accounts, tax and product settings, paid amounts and per-line
 * containers. References start null, flags false and amounts zero.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReceiveItemsContainer : IReceiveItemsContainer
    {
        public ISupplier SelectedSupplier { get; set; }
        public ICurrency SupplierAssingedCurrency { get; set; }
        public bool? IsMultiLocationExists { get; set; }
        public string NextEventId { get; set; }
        public string NextMiscEventId { get; set; }
        public IPurchaseOrder PurchaseOrder { get; set; }
        public IReceiveItemsResetParameters ResetParameters { get; set; }
        public IReceiveItemEvent ReceiveItemEvent { get; set; }
        public ICurrencyLookup SupplierAssignedCurrencyLookup { get; set; }
        /// <summary>
        /// Starts as an empty list, so new receive lines can be added at once; NewFreightLine is
        /// held apart and starts null.
        /// </summary>
        public IList<IPurchaseLineBase> NewReceiveItemLines { get; set; } = new List<IPurchaseLineBase>();
        public IPurchaseLineBase NewFreightLine { get; set; }
        public bool HasNonInventoriedItem { get; set; }
        /// <summary>
        /// Accounts are held both as lookups here and as plain ids further down; these are
        /// independent properties and nothing here keeps them in step.
        /// </summary>
        public IAccountLookup BankAccount { get; set; }
        public IAccountLookup ElectronicPaymentAccount { get; set; }
        public SavePurchaseOrderReceiveItem SavePurchaseOrderReceiveItem { get; set; }
        public bool IsTaxInclusive { get; set; }
        public ProductCode ProductCode { get; set; }
        public string CardName { get; set; }
        public ComplianceRegion ComplianceRegion { get; set; }
        public decimal PaidToday { get; set; }
        public decimal PaidTodayForeign { get; set; }
        public bool IsBankAccount { get; set; }
        public int BankAccountId { get; set; }
        public int ElectronicPaymentAccountId { get; set; }
        public string SpendMoney_AutoStatementText { get; set; }
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<PurchaseOrderReceiveItemLineContainer> PurchaseOrderReceiveItems { get; set; } = new List<PurchaseOrderReceiveItemLineContainer>();
    }
}
