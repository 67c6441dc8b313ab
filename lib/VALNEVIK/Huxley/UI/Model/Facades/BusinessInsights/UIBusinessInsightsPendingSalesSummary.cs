/*
 * Wraps one pending sales entry, reading its description and amount straight through from the
 * summary; neither can be changed here.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsPendingSalesSummary : UIObject<IBusinessInsightsPendingSalesSummary>
    {
        public UIBusinessInsightsPendingSalesSummary()
        {
        }

        public UIBusinessInsightsPendingSalesSummary(IBusinessInsightsPendingSalesSummary summary) : base(summary)
        {
        }

        public string Description => BusinessObject.Description;

        public decimal Amount => BusinessObject.Amount;
    }
}
