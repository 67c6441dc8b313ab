using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item's stock on hand, in all and at each location.</summary>
    public interface IMoveItemSummary
    {
        int ItemId { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        decimal OnHand { get; }
        IList<IMoveItemLocation> Locations { get; }
    }
}
