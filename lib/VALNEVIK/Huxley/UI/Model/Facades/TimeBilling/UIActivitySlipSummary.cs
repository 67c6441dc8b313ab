using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivitySlipSummary : UIObject<IActivitySlipSummary>
    {
        public UIActivitySlipSummary()
        {
        }

        public UIActivitySlipSummary(IActivitySlipSummary summary) : base(summary)
        {
        }

        public int? CustomerId => BusinessObject.CustomerId;

        public string CustomerName => BusinessObject.CustomerName;

        public decimal Units => BusinessObject.Units;

        public decimal Amount => BusinessObject.Amount;
    }
}
