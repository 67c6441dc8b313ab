/*
 * Flat summary of an item for lists: its id, number and name, plus flags for active, sold, bought
 * and inventoried.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemSummary : IItemSummary
    {
        public int Id { get; set; }
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public bool IsActive { get; set; }
        public bool IsSold { get; set; }
        public bool IsBought { get; set; }
        public bool IsInventoried { get; set; }
    }
}
