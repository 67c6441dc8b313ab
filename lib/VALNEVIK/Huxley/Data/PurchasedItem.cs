/*
 * An item's buying settings: buying unit and items per unit, buy tax code, restocking alert level,
 * supplier and default reorder quantity, each optional.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PurchasedItem : IPurchasedItem
    {
        public string BuyingUnitOfMeasure { get; set; }
        public double? NumberItemsPerBuyingUnit { get; set; }
        public int? BuyTaxCodeId { get; set; }
        public double? RestockingAlertLevel { get; set; }
        public int? SupplierId { get; set; }
        public double? DefaultReorderQuantity { get; set; }
    }
}
