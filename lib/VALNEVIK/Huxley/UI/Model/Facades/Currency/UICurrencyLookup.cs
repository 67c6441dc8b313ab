using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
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

        /// <summary>The stored currency of this row as a model that can be edited, or null when it is not stored.</summary>
        public IUIObject GetUIEntityFromLookup()
        {
            var currency = Context.CreateService<ICurrencyService>(false).GetItemById(BusinessObject.Id);
            return currency == null ? null : new UICurrency(currency);
        }
    }
}
