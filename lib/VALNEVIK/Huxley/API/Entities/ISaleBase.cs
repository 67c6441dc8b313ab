using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a quote, an order and an invoice have alike, as the sales screens enter them.</summary>
    public interface ISaleBase : IBusinessEventBase
    {
        Guid? UID { get; }
        Guid? LifecycleUID { get; set; }
        int? CardId { get; set; }
        string InvoiceNumber { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        string CustomerPO { get; set; }
        bool IsTaxInclusive { get; set; }
        /// <summary>Whether its lines are of services, items, time billing, professional or miscellaneous sales.</summary>
        LayoutType LayoutType { get; set; }
        decimal TotalAmount { get; }
        decimal TaxTotal { get; }
        ICreditTerms CreditTerms { get; set; }
        int? ForeignCurrencyId { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
        int? CategoryId { get; set; }
        string ShipToAddress { get; set; }
        string Comment { get; set; }
        int? ShippingMethodId { get; set; }
        int? SalesPersonId { get; set; }
        int? ReferralSourceId { get; set; }
        DateTime? PromisedDate { get; set; }
        string JournalMemo { get; set; }
        /// <summary>Whether the sale is still to be printed or e-mailed.</summary>
        DocumentAction InvoiceDelivery { get; set; }
        /// <summary>The activity slips billed by the sale's time billing lines.</summary>
        int? ActivitySlipTransactionId { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
        /// <summary>The lines, freight line included, in their order on the sale.</summary>
        IList<ISaleLineBase> SaleLines { get; }
    }
}
