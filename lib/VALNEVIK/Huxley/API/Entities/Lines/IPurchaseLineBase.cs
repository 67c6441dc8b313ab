using System;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>
    /// What every line of a quote, order or bill keeps: a service, professional or miscellaneous
    /// amount, an item bought (units times price less a discount), a heading, a subtotal or the
    /// freight; on an order, the units received so far.
    /// </summary>
    public interface IPurchaseLineBase
    {
        /// <summary>The line's number on its purchase, kept when the purchase becomes another.</summary>
        int Id { get; set; }
        /// <summary>Where the line stands among the purchase's lines, from 1.</summary>
        int LineNumber { get; set; }
        EnterPurchasesLineTypes LineType { get; set; }
        string Description { get; set; }
        int? AccountId { get; set; }
        int? TaxCodeId { get; set; }
        int? JobId { get; set; }
        int? ItemId { get; set; }
        int? LocationId { get; set; }
        DateTime? Date { get; set; }
        decimal Quantity { get; set; }
        /// <summary>Units of an order line received so far.</summary>
        decimal Received { get; set; }
        decimal UnitPrice { get; set; }
        decimal? UnitPriceForeign { get; set; }
        /// <summary>The discount on an item line, in percent.</summary>
        decimal Discount { get; set; }
        decimal Amount { get; set; }
        decimal? AmountForeign { get; set; }
        decimal TaxAmount { get; set; }
    }
}
