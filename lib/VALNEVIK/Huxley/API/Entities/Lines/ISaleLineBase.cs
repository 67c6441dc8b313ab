using System;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>
    /// What every line of a quote, order or invoice keeps: a service, professional or
    /// miscellaneous amount, an item sold (units times price less a discount), time billed for an
    /// activity, a heading, a subtotal or the freight.
    /// </summary>
    public interface ISaleLineBase
    {
        EnterSalesLineTypes LineType { get; set; }
        string Description { get; set; }
        int? AccountId { get; set; }
        int? TaxCodeId { get; set; }
        int? JobId { get; set; }
        int? ItemId { get; set; }
        int? ActivityId { get; set; }
        int? LocationId { get; set; }
        DateTime? Date { get; set; }
        decimal Quantity { get; set; }
        decimal UnitPrice { get; set; }
        decimal? UnitPriceForeign { get; set; }
        /// <summary>The discount on an item line, in percent.</summary>
        decimal Discount { get; set; }
        /// <summary>Units of an item line not shipped yet, kept on order.</summary>
        decimal BackOrder { get; set; }
        decimal CostOfSales { get; set; }
        decimal Amount { get; set; }
        decimal? AmountForeign { get; set; }
        decimal TaxAmount { get; set; }
    }
}
