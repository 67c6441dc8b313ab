using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    public class UICurrencyLookup : UIObject<ICurrencyLookup>
    {
        public UICurrencyLookup()
        {
        }

        public UICurrencyLookup(ICurrencyLookup lookup) : base(lookup)
        {
        }

        public string Code => BusinessObject.Code;

        public bool IsVisible => BusinessObject.IsVisible;
    }
}
