using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A line of a quote, order or bill: an item bought (quantity times unit price) or another
    /// amount, debited to an expense or inventory account, with its tax code.
    /// </summary>
    public class PurchaseLine : IPurchaseEventLine, IPurchaseOrderLine, IPurchaseQuoteLine
    {
        public string Description { get; set; }
        public int? ItemId { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Amount { get; set; }
        public int? AccountId { get; set; }
        public int? TaxCodeId { get; set; }
        public decimal TaxAmount { get; set; }
        public int? JobId { get; set; }
        /// <summary>Charged on to the customer of the line's job.</summary>
        public bool IsReimbursed { get; set; }
        public decimal? AmountForeign { get; set; }
        MutableAmount IPurchaseEventLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
    }
}
