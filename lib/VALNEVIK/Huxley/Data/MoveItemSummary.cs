/*
 * An item shown for moving between locations, with its on-hand total and one row per location. The
 * location list starts empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class MoveItemSummary : IMoveItemSummary
    {
        public int ItemId { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public decimal OnHand { get; set; }
        public IList<IMoveItemLocation> Locations { get; set; } = new List<IMoveItemLocation>();
    }
}
