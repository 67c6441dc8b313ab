/*
 * Wraps one month's forecast amount, reading month and amount from the same summary type used by
 * the activities and budget series; both are read-only.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsCumulativeSalesForecastSummary : UIObject<IBusinessInsightsCumulativeSalesSummary>
    {
        public UIBusinessInsightsCumulativeSalesForecastSummary()
        {
        }

        public UIBusinessInsightsCumulativeSalesForecastSummary(IBusinessInsightsCumulativeSalesSummary summary) : base(summary)
        {
        }

        public DateTime Month => BusinessObject.Month;

        public decimal Amount => BusinessObject.Amount;
    }
}
