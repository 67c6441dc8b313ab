/*
 * Feeds a sales forecast view. It asks the business insights service for forecast data starting at
 * the first day of the client's current month. The Order and Invoice parts of the first collection
 * are then exposed as lists of UI summaries.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsSalesForecastController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCumulativeSalesForecastCollection, UIBusinessInsightsCumulativeSalesForecastCollection>
    {
        public BusinessInsightsSalesForecastController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCumulativeSalesForecastCollection> GetDataObjectList()
        {
            // For a client date of 17 March, fromDate is 1 March.
            var fromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient.Invoke());

            return ObjectService.GetSalesForecast(fromDate);
        }

        /// <summary>
        /// Reads DataList[0], so at least one collection must be loaded before Order or Invoice is
        /// read.
        /// </summary>
        private UIBusinessInsightsCumulativeSalesForecastCollection DataRecord
        {
            get { return DataList[0]; }
        }
        /// <summary>
        /// Order and Invoice call ConstructUIModelList on every read, wrapping the matching part of
        /// DataRecord.
        /// </summary>
        public IEnumerable<UIBusinessInsightsCumulativeSalesForecastSummary> Order { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesForecastSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesForecastSummary>(DataRecord.Order); } }
        public IEnumerable<UIBusinessInsightsCumulativeSalesForecastSummary> Invoice { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesForecastSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesForecastSummary>(DataRecord.Invoice); } }
    }
}
