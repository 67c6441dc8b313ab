/*
 * Base state shared by quotes, orders and invoices, whose subclasses add the amount calculations
 * over Lines, Subtotal and TaxTotal. Totals and AmountPaid are plain stored values, while
 * BalanceDue, UID and SaleLines are worked out on every read. Uid is the stored Guid, and UID maps
 * its empty value to null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// What a quote, an order and an invoice have alike: the customer, number, dates, lines and
    /// totals. Totals are worked out from the lines when the sale is stored.
    /// </summary>
    public abstract class Sale : IBusinessDocument
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public Guid Uid { get; set; }
        [JsonIgnore]
        public Guid? UID => Uid == Guid.Empty ? (Guid?)null : Uid;
        public Guid? LifecycleUID { get; set; }
        public int? CardId { get; set; }
        public string InvoiceNumber { get; set; }
        public string CustomerPO { get; set; }
        public DateTime DateOccurred { get; set; }
        public DateTime DueDate { get; set; }
        public string Memo { get; set; }
        public bool IsTaxInclusive { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public decimal? CurrencyExchangeRate { get; set; }
        public int? CreatedByScreen { get; set; }
        public int? TaxCodeId { get; set; }
        public int? AccountId { get; set; }
        public int? CategoryId { get; set; }
        public string ShipToAddress { get; set; }
        public string Comment { get; set; }
        public int? ShippingMethodId { get; set; }
        public int? SalesPersonId { get; set; }
        public int? ReferralSourceId { get; set; }
        public DateTime? PromisedDate { get; set; }
        public string JournalMemo { get; set; }
        public int? ActivitySlipTransactionId { get; set; }
        /// <summary>
        /// CreditTerms, Lines and Properties start non-null, so a new sale can be filled in without
        /// null checks.
        /// </summary>
        public ICreditTerms CreditTerms { get; set; } = new CreditTerms();
        public List<SaleLine> Lines { get; set; } = new List<SaleLine>();
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
        public decimal Subtotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public LayoutType LayoutType { get; set; } = LayoutType.Service;
        /// <summary>Whether the sale is still to be printed or e-mailed; a new one is to be printed.</summary>
        public DocumentAction InvoiceDelivery { get; set; } = DocumentAction.Print;
        /// <summary>
        /// Worked out on each read: TotalAmount 110 less AmountPaid 40 gives 70, and an overpayment
        /// gives a negative value.
        /// </summary>
        public decimal BalanceDue => TotalAmount - AmountPaid;
        [JsonIgnore]
        public IList<ISaleLineBase> SaleLines => new SaleLineView<ISaleLineBase>(Lines);
    }
}
