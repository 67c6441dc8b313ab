/*
 * Feeds a sales versus budget view. It asks the business insights service for data starting at the
 * first day of the client's current month. The Actual and Budget parts of the first collection are
 * then exposed as lists of UI summaries.
 */
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsSalesVSBudgetController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCumulativeSalesVSBudgetCollection, UIBusinessInsightsCumulativeSalesVSBudgetCollection>
    {
        public BusinessInsightsSalesVSBudgetController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCumulativeSalesVSBudgetCollection> GetDataObjectList()
        {
            // For a client date of 17 March, fromDate is 1 March.
            var fromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient.Invoke());

            return ObjectService.GetSalesVSBudget(fromDate);
        }

        /// <summary>
        /// Reads DataList[0], so at least one collection must be loaded before Actual or Budget is
        /// read.
        /// </summary>
        private UIBusinessInsightsCumulativeSalesVSBudgetCollection DataRecord
        {
            get { return DataList[0]; }
        }
        /// <summary>
        /// Actual and Budget call ConstructUIModelList on every read, wrapping the matching part of
        /// DataRecord.
        /// </summary>
        public IEnumerable<UIBusinessInsightsCumulativeSalesVSBudgetSummary> Actual { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesVSBudgetSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesVSBudgetSummary>(DataRecord.Actual); } }
        public IEnumerable<UIBusinessInsightsCumulativeSalesVSBudgetSummary> Budget { get { return ConstructUIModelList<IBusinessInsightsCumulativeSalesSummary, UIObjectList<UIBusinessInsightsCumulativeSalesVSBudgetSummary, IBusinessInsightsCumulativeSalesSummary>, UIBusinessInsightsCumulativeSalesVSBudgetSummary>(DataRecord.Budget); } }
    }
}
