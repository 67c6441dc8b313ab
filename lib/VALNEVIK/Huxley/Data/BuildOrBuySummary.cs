/*
 * Names an item, a quantity and a location for a build-or-buy decision.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BuildOrBuySummary : IBuildOrBuySummary
    {
        public int ItemId { get; set; }
        public decimal Quantity { get; set; }
        public int LocationId { get; set; }
    }
}
