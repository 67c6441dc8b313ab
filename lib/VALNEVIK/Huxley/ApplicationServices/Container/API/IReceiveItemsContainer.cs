/*
 * Extends the purchase container with what receiving an order's items needs: the order, reset
 * parameters and the receive event. It adds new item and freight lines and the accounts a payment
 * may go to, as lookups and as plain ids. It also carries the card name, the compliance region and
 * the amounts paid today in local and foreign terms.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Items of an order being received: the order, the lines still to come, and what is paid on it now.</summary>
    public interface IReceiveItemsContainer : IPurchaseContainer
    {
        IPurchaseOrder PurchaseOrder { get; set; }
        IReceiveItemsResetParameters ResetParameters { get; set; }
        IReceiveItemEvent ReceiveItemEvent { get; set; }
        ICurrencyLookup SupplierAssignedCurrencyLookup { get; set; }
        /// <summary>The order's item lines with the units still outstanding on each.</summary>
        IList<IPurchaseLineBase> NewReceiveItemLines { get; set; }
        IPurchaseLineBase NewFreightLine { get; set; }
        bool HasNonInventoriedItem { get; set; }
        IAccountLookup BankAccount { get; set; }
        IAccountLookup ElectronicPaymentAccount { get; set; }
        SavePurchaseOrderReceiveItem SavePurchaseOrderReceiveItem { get; set; }
        bool IsTaxInclusive { get; set; }
        ProductCode ProductCode { get; set; }
        string CardName { get; set; }
        ComplianceRegion ComplianceRegion { get; set; }
        /// <summary>
        /// PaidToday and PaidTodayForeign are independent decimals that both start at zero in any
        /// auto-property implementation, so a foreign-currency receipt must set each one itself.
        /// </summary>
        decimal PaidToday { get; set; }
        decimal PaidTodayForeign { get; set; }
        bool IsBankAccount { get; set; }
        /// <summary>
        /// These ids sit beside the BankAccount and ElectronicPaymentAccount lookups, and nothing
        /// in this interface links them, so setting one does not change the other.
        /// </summary>
        int BankAccountId { get; set; }
        int ElectronicPaymentAccountId { get; set; }
        string SpendMoney_AutoStatementText { get; set; }
        /// <summary>
        /// This is a concrete list of line containers, while NewReceiveItemLines is typed as a list
        /// of interfaces.
        /// </summary>
        List<PurchaseOrderReceiveItemLineContainer> PurchaseOrderReceiveItems { get; set; }
    }
}
