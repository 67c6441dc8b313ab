using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPurchaseQuote : UIEntity<IPurchaseQuote>
    {
        public UIPurchaseQuote()
        {
        }

        public UIPurchaseQuote(IPurchaseQuote businessObject) : base(businessObject)
        {
        }
    }
}
