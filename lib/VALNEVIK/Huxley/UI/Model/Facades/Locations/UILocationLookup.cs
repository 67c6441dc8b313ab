/*
 * Exposes a location lookup's Id and IsVisible read-only. Both are read from the wrapped
 * ILocationLookup on every access and raise no change notices.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Locations
{
    public class UILocationLookup : UIObject<ILocationLookup>
    {
        public UILocationLookup()
        {
        }

        public UILocationLookup(ILocationLookup lookup) : base(lookup)
        {
        }

        public bool IsVisible => BusinessObject.IsVisible;

        public int Id => BusinessObject.Id;
    }
}
