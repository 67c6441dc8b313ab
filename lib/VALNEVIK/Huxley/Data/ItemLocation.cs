using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The stock of one item kept at one location.</summary>
    public class ItemLocation : IItemLocationInventoryLookup
    {
        public int ItemId { get; set; }
        public int LocationId { get; set; }
        public decimal OnHand { get; set; }
    }
}
