using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// What a quote, an order and a bill have alike: the supplier, numbers, dates, lines and
    /// totals. Totals are worked out from the lines when the purchase is stored.
    /// </summary>
    public abstract class Purchase : IBusinessDocument
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public Guid Uid { get; set; }
        [JsonIgnore]
        public Guid? UID => Uid == Guid.Empty ? (Guid?)null : Uid;
        public Guid? LifecycleUID { get; set; }
        public int? CardId { get; set; }
        public string PurchaseNumber { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public DateTime DateOccurred { get; set; }
        public DateTime DueDate { get; set; }
        public string Memo { get; set; }
        public bool IsTaxInclusive { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public int? CreatedByScreen { get; set; }
        public int? AccountId { get; set; }
        public int? TaxCodeId { get; set; }
        public int? CategoryId { get; set; }
        public ICreditTerms CreditTerms { get; set; } = new CreditTerms();
        public LayoutType LayoutType { get; set; } = LayoutType.Service;
        public string ShipToAddress { get; set; }
        public string Comment { get; set; }
        public int? ShippingMethodId { get; set; }
        public DateTime? PromisedDate { get; set; }
        public string JournalMemo { get; set; }
        public DocumentAction DocumentAction { get; set; }
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
        public List<PurchaseLine> Lines { get; set; } = new List<PurchaseLine>();
        public decimal Subtotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal BalanceDue => TotalAmount - AmountPaid;

        /// <summary>Every line of the purchase, of whatever kind; adding or removing one here does so in the purchase.</summary>
        [JsonIgnore]
        public IList<IPurchaseLineBase> PurchaseLines => new PurchaseLineView<IPurchaseLineBase>(Lines);
    }
}
