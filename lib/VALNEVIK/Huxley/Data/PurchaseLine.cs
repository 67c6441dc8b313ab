using System;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A line of a quote, order or bill: an item bought (quantity times unit price, less its
    /// discount) or another amount, debited to an expense or inventory account, with its tax
    /// code; or a heading, a subtotal or the freight.
    /// </summary>
    public class PurchaseLine : IPurchaseEventLine, IPurchaseOrderLine, IPurchaseQuoteLine,
        IPurchaseEventHeaderLine, IPurchaseEventSubTotalLine, IPurchaseEventFreightLine,
        IPurchaseOrderHeaderLine, IPurchaseOrderSubTotalLine, IPurchaseOrderFreightLine,
        IPurchaseQuoteHeaderLine, IPurchaseQuoteSubTotalLine, IPurchaseQuoteFreightLine
    {
        public int Id { get; set; }
        public int LineNumber { get; set; }
        public EnterPurchasesLineTypes LineType { get; set; }
        public string Description { get; set; }
        public int? ItemId { get; set; }
        public int? LocationId { get; set; }
        public DateTime? Date { get; set; }
        public decimal Quantity { get; set; }
        public decimal Received { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal? UnitPriceForeign { get; set; }
        public decimal Discount { get; set; }
        public decimal Amount { get; set; }
        public int? AccountId { get; set; }
        public int? TaxCodeId { get; set; }
        public decimal TaxAmount { get; set; }
        public int? JobId { get; set; }
        /// <summary>Charged on to the customer of the line's job.</summary>
        public bool IsReimbursed { get; set; }
        public decimal? AmountForeign { get; set; }
        [JsonIgnore]
        MutableAmount IPurchaseEventLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
        [JsonIgnore]
        MutableAmount IPurchaseOrderFreightLine.Amount => new MutableAmount(() => Amount, v => Amount = v);

        /// <summary>The same line as a line of another kind, every value copied.</summary>
        public T CopyAs<T>() where T : PurchaseLine, new()
        {
            var copy = new T();
            foreach (var property in typeof(PurchaseLine).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.DeclaringType == typeof(PurchaseLine))
                {
                    property.SetValue(copy, property.GetValue(this));
                }
            }
            return copy;
        }
    }

    /// <summary>A line for an item: units of the item at its price, less a discount.</summary>
    public class PurchaseItemLine : PurchaseLine, IPurchaseEventItemLine, IPurchaseOrderItemLine, IPurchaseQuoteItemLine
    {
        [JsonIgnore]
        decimal IPurchaseOrderItemLine.UnitCount => Quantity;
        [JsonIgnore]
        MutableAmount IPurchaseOrderItemLine.Amount => new MutableAmount(() => Amount, v => Amount = v);
        [JsonIgnore]
        MutableAmount IPurchaseOrderItemLine.UnitAmount => new MutableAmount(() => UnitPrice, v => UnitPrice = v);
        [JsonIgnore]
        decimal IPurchaseOrderItemLine.PercentDiscount => Discount;
    }

    /// <summary>A line of a miscellaneous layout: an amount with a description.</summary>
    public class PurchaseMiscellaneousLine : PurchaseLine, IPurchaseEventMiscellaneousLine, IPurchaseOrderMiscellaneousLine, IPurchaseQuoteMiscellaneousLine
    {
    }

    /// <summary>A line of a professional layout: a dated amount with a description.</summary>
    public class PurchaseProfessionalLine : PurchaseLine, IPurchaseEventProfessionalLine, IPurchaseOrderProfessionalLine, IPurchaseQuoteProfessionalLine
    {
    }
}
