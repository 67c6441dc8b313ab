/*
 * Exposes the order and invoice month series of a cumulative sales forecast as the business
 * object's own sequences, without wrapping their items in UI models.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsCumulativeSalesForecastCollection : UIObject<IBusinessInsightsCumulativeSalesForecastCollection>
    {
        public UIBusinessInsightsCumulativeSalesForecastCollection()
        {
        }

        public UIBusinessInsightsCumulativeSalesForecastCollection(IBusinessInsightsCumulativeSalesForecastCollection collection) : base(collection)
        {
        }

        /// <summary>
        /// Each read returns whatever sequence the business object currently holds.
        /// </summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order => BusinessObject.Order;

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice => BusinessObject.Invoice;
    }
}
