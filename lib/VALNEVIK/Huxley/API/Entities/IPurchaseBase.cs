using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a quote, an order and a bill have alike, as the purchases screens enter them.</summary>
    public interface IPurchaseBase : IBusinessEventBase
    {
        Guid? UID { get; }
        /// <summary>Shared by a quote, the order and the bill it becomes.</summary>
        Guid? LifecycleUID { get; set; }
        int? CardId { get; set; }
        string PurchaseNumber { get; set; }
        string SupplierInvoiceNumber { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        bool IsTaxInclusive { get; set; }
        /// <summary>Whether its lines are of services, items, professional or miscellaneous purchases.</summary>
        LayoutType LayoutType { get; set; }
        decimal TaxTotal { get; }
        ICreditTerms CreditTerms { get; set; }
        int? CategoryId { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ShipToAddress { get; set; }
        string Comment { get; set; }
        int? ShippingMethodId { get; set; }
        DateTime? PromisedDate { get; set; }
        string JournalMemo { get; set; }
        /// <summary>Whether the purchase is still to be printed or e-mailed.</summary>
        DocumentAction DocumentAction { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
        /// <summary>The lines, freight line included, in their order on the purchase.</summary>
        IList<IPurchaseLineBase> PurchaseLines { get; }
    }
}
