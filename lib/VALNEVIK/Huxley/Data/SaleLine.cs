using System;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A line of a quote, order or invoice: an item sold (quantity times unit price, less its
    /// discount), time billed for an activity, or a service or other amount, credited to an income
    /// account, with its tax code; or a heading, subtotal or the freight charged.
    /// </summary>
    public class SaleLine : ISaleEventLine, ISaleEventFinancialLine, ISaleEventNewLine, ISaleEventItemLine, ISaleEventTimeBillingLine, ISaleEventHeaderLine, ISaleEventSubTotalLine, ISaleEventFreightLine,
        ISaleOrderFinancialLine, ISaleOrderItemLine, ISaleOrderTimeBillingLine, ISaleOrderHeaderLine, ISaleOrderSubTotalLine, ISaleOrderFreightLine,
        ISaleQuoteFinancialLine, ISaleQuoteItemLine, ISaleQuoteTimeBillingLine, ISaleQuoteHeaderLine, ISaleQuoteSubTotalLine, ISaleQuoteFreightLine,
        ISaleOrderLine, ISaleQuoteLine
    {
        /// <summary>The line's number on its sale, given when the sale is stored; 0 until then.</summary>
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public EnterSalesLineTypes LineType { get; set; }
        public string Description { get; set; }
        public int? ItemId { get; set; }
        public int? ActivityId { get; set; }
        public int? LocationId { get; set; }
        public DateTime? Date { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal? UnitPriceForeign { get; set; }
        public decimal Discount { get; set; }
        public decimal BackOrder { get; set; }
        public decimal CostOfSales { get; set; }
        public decimal Amount { get; set; }
        public decimal? AmountForeign { get; set; }
        public int? AccountId { get; set; }
        public int? TaxCodeId { get; set; }
        public decimal TaxAmount { get; set; }
        public int? JobId { get; set; }
        [JsonIgnore]
        MutableAmount ISaleEventLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
        decimal ISaleEventLine.TaxTransaction => TaxAmount;
        [JsonIgnore]
        MutableAmount ISaleEventItemLine.UnitAmount => new MutableAmount(() => UnitPrice, v => UnitPrice = v);
        decimal ISaleEventItemLine.UnitCount { get => Quantity; set => Quantity = value; }
        decimal ISaleEventItemLine.PercentDiscount { get => Discount; set => Discount = value; }
    }
}
