/*
 * Quantity of an item at one location, with that location's record id, identifier and name for
 * display.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ItemLocationSummary : IItemLocationSummary
    {
        public int LocationId { get; set; }
        public string LocationIdentifier { get; set; }
        public string LocationName { get; set; }
        public double Quantity { get; set; }
    }
}
