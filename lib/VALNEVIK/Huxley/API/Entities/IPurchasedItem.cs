/*
 * Buying settings for an item: the buying unit, items per unit, tax code, restocking alert level,
 * supplier and reorder quantity.
 */
namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How an item is bought.</summary>
    public interface IPurchasedItem
    {
        string BuyingUnitOfMeasure { get; set; }
        /// <summary>
        /// Quantities are nullable doubles, not decimals like the money fields elsewhere.
        /// </summary>
        double? NumberItemsPerBuyingUnit { get; set; }
        int? BuyTaxCodeId { get; set; }
        double? RestockingAlertLevel { get; set; }
        int? SupplierId { get; set; }
        double? DefaultReorderQuantity { get; set; }
    }
}
