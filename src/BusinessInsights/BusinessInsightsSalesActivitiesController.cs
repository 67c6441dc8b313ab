/*
 * Feeds sales activity data from the business insights service, starting at the first day of the
 * client's current month. In summary analysis mode it asks for monthly sales; otherwise it asks
 * for detail data filtered by DisplayOptions and ShowOpenSalesOnly. Assigning either filter calls
 * ResetData(true). The first loaded collection is exposed through Quote, Order, Invoice and
 * CreditNote as lists of UI summaries.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Enums;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsSalesActivitiesController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCumulativeSalesActivitiesCollection, UIBusinessInsightsCumulativeSalesActivitiesCollection>
    {
        private SalesActivitiesDisplayOptions _displayOptions;

        public bool SummaryAnalysisMode { get; set; }

        public SalesActivitiesDisplayOptions DisplayOptions
        {
            get {
                return _displayOptions;
            }
            set
            {
                _displayOptions = value;
                ResetData(true);
            }
        }

        /// <summary>
        /// Defaults to true, so detail data is limited to open sales until the caller turns this
        /// off.
        /// </summary>
        private bool _showOpenSalesOnly = true;
        public bool ShowOpenSalesOnly 
        {
            get
            {
                return _showOpenSalesOnly;
            }
            set
            {
                _showOpenSalesOnly = value;
                ResetData(true);
            }
        }

        public BusinessInsightsSalesActivitiesController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCumulativeSalesActivitiesCollection> GetDataObjectList()
        {
            // Taking the first day of the month means a client date of 17 March asks for data from
            // 1 March.
            var fromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient.Invoke());
            if (SummaryAnalysisMode)
            {
                // Monthly mode ignores DisplayOptions and ShowOpenSalesOnly and passes the
                // accounting context's ConvertDate instead.
                return ObjectService.GetMonthlySales(Context.AccountingProperties.ConvertDate, fromDate); //Get monthly summary data
            }

            return ObjectService.GetSalesActivities(_displayOptions, _showOpenSalesOnly, fromDate); // Get detail data
        }

        /// <summary>
        /// Only the first collection in DataList is used; it must hold at least one entry before
        /// any of the four lists below is read.
        /// </summary>
        private UIBusinessInsightsCumulativeSalesActivitiesCollection DataRecord
        {
            get { return DataList[0]; }
        }
        /// <summary>
        /// Each of these four properties calls ConstructUIModelList on every read, wrapping one
        /// part of DataRecord.
        /// </summary>
        public IEnumerable<UIBusinessInsightsCumulativeSalesActivitiesSummary> Quote { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesActivitiesSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesActivitiesSummary>(DataRecord.Quote); } }
        public IEnumerable<UIBusinessInsightsCumulativeSalesActivitiesSummary> Order { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesActivitiesSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesActivitiesSummary>(DataRecord.Order); } }
        public IEnumerable<UIBusinessInsightsCumulativeSalesActivitiesSummary> Invoice { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesActivitiesSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesActivitiesSummary>(DataRecord.Invoice); } }
        public IEnumerable<UIBusinessInsightsCumulativeSalesActivitiesSummary> CreditNote { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesActivitiesSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesActivitiesSummary>(DataRecord.CreditNote); } }
    }
}
