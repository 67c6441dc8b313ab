/*
 * Read-only wrapper over one location's quantity row for an item. Identifier, name and quantity
 * are read from the wrapped summary on each access and are never written back.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemLocationSummary : UIObject<IItemLocationSummary>
    {
        public UIItemLocationSummary()
        {
        }

        public UIItemLocationSummary(IItemLocationSummary summary) : base(summary)
        {
        }

        public string LocationIdentifier => BusinessObject.LocationIdentifier;

        public string LocationName => BusinessObject.LocationName;

        public double Quantity => BusinessObject.Quantity;
    }
}
