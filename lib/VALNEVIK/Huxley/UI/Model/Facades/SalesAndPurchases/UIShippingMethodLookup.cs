/*
 * A read-only wrapper over a shipping method lookup entry, exposing just its description, which is
 * read from the wrapped entry on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIShippingMethodLookup : UIObject<IShippingMethodLookup>
    {
        public UIShippingMethodLookup()
        {
        }

        public UIShippingMethodLookup(IShippingMethodLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}
