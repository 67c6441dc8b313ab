using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;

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

        public int Id => BusinessObject.Id;

        public string TypeText => BusinessObject.Type.GetLocalisedText(Context?.ProductProfile);
    }
}
