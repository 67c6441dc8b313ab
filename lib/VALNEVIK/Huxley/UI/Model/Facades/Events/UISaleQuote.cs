using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleQuote : UIEntity<ISaleQuote>
    {
        public UISaleQuote()
        {
        }

        public UISaleQuote(ISaleQuote businessObject) : base(businessObject)
        {
        }
    }
}
