/*
 * Holds one item's on-hand quantity at a location, together with an optional counted quantity and
 * the related account ids.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CountInventorySummary : ICountInventorySummary
    {
        public int ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public int LocationId { get; set; }
        public double OnHand { get; set; }
        /// <summary>
        /// A null value leaves the item uncounted, which is distinct from a count of zero.
        /// </summary>
        public double? Counted { get; set; }
        public int? InventoryAdjustmentAccountId { get; set; }
        public int? InventoriedAccountId { get; set; }
    }
}
