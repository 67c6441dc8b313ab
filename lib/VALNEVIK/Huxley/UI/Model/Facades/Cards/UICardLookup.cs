using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardLookup : UIObject<ICardLookup>
    {
        public UICardLookup()
        {
        }

        public UICardLookup(ICardLookup lookup) : base(lookup)
        {
        }

        public bool IsVisible => BusinessObject.IsVisible;
    }
}
