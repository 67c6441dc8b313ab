using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;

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
        public List<PurchaseLine> Lines { get; set; } = new List<PurchaseLine>();
        public decimal Subtotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal BalanceDue => TotalAmount - AmountPaid;
        Guid? IBusinessDocument.UID => Uid;

        /// <summary>The lines seen as lines of the document's kind: a line for an item is an item line.</summary>
        protected IEnumerable<T> LineViews<T>()
        {
            return Lines.Select(l => l.ItemId.HasValue ? (object)new PurchaseItemLine(l) : l).Cast<T>().ToList();
        }
    }
}
