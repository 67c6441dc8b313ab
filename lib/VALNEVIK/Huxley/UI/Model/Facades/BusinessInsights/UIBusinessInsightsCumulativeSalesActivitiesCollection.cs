/*
 * Exposes the quote, order, invoice and credit note month series of a cumulative sales collection
 * as the business object's own sequences. Callers therefore get
 * IBusinessInsightsCumulativeSalesSummary items, not UI models.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsCumulativeSalesActivitiesCollection : UIObject<IBusinessInsightsCumulativeSalesActivitiesCollection>
    {
        public UIBusinessInsightsCumulativeSalesActivitiesCollection()
        {
        }

        public UIBusinessInsightsCumulativeSalesActivitiesCollection(IBusinessInsightsCumulativeSalesActivitiesCollection collection) : base(collection)
        {
        }

        /// <summary>
        /// Returned as is; nothing is copied or wrapped here.
        /// </summary>
        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Quote => BusinessObject.Quote;

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order => BusinessObject.Order;

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice => BusinessObject.Invoice;

        public IEnumerable<IBusinessInsightsCumulativeSalesSummary> CreditNote => BusinessObject.CreditNote;
    }
}
