/*
 * A row for automatic building of an item at a location: how many are on hand, already built and
 * still to be built, with the quantity, average cost and item lookup used for its components.
 * Quantities are doubles while cost is decimal.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class AutoBuildItemSummary : IAutoBuildItemSummary, IAutoBuildItemComponent, IBuildItemLineContainer
    {
        public int ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public double OnHand { get; set; }
        public double QuantityBuilt { get; set; }
        public double QuantityToBeBuilt { get; set; }
        public int LocationId { get; set; }
        public double Quantity { get; set; }
        public IItemLookup Item { get; set; }
        public decimal AverageCost { get; set; }
    }
}
