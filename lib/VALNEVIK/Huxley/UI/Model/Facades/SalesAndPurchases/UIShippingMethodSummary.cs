/*
 * A read-only wrapper over a shipping method summary row, passing its identifier and description
 * through from the wrapped summary each time they are read.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIShippingMethodSummary : UIObject<IShippingMethodSummary>
    {
        public UIShippingMethodSummary()
        {
        }

        public UIShippingMethodSummary(IShippingMethodSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string Description => BusinessObject.Description;
    }
}
