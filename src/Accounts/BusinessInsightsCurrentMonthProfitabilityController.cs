/*
 * Loads the current month's profitability graph for the client's current date and exposes the
 * first loaded record's actual and budget summaries as UI model lists. GetDataObjectList is this
 * controller's data source. DataRecord feeds both public lists. Actual and Budget index the loaded
 * data directly and do not check for an empty result, so they need at least one record to have
 * been loaded.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.Framework.Presenters;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCurrentMonthProfitabilityController : BaseControllerObjects<
            IPresentationBusinessInsightsService,
        IBusinessInsightsCurrentMonthProfitabilityCollection, 
        UIBusinessInsightsCurrentMonthProfitabilityCollection>
    {
        public BusinessInsightsCurrentMonthProfitabilityController()
        {
            // Loading is not placed on a background worker for this controller, while the
            // top-spending controller sets it to true.
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCurrentMonthProfitabilityCollection> GetDataObjectList()
        {
            // Today's date as seen by the client is the only input, so the month shown follows the
            // client's calendar day.
            var currentDate = DateUtility.TodayForClient();
            return ObjectService.GetCurrentMonthProfitabilityGraph(currentDate);
        }

        #region Class properties
        /// <summary>
        /// Unlike the top-spending controller, there is no Count check here, so reading Actual or
        /// Budget before data has loaded indexes an empty list.
        /// </summary>
        private UIBusinessInsightsCurrentMonthProfitabilityCollection DataRecord
        {
            get { return DataList[0]; }
        }

        public IEnumerable<UIBusinessInsightsCurrentMonthProfitabilitySummary> Actual
        {
            // Each read builds a new UI model list from the record's Actual entries, so callers
            // should not expect the same instance on repeated reads.
            get { return this.ConstructUIModelList<IBusinessInsightsCurrentMonthProfitabilitySummary, UIObjectList<UIBusinessInsightsCurrentMonthProfitabilitySummary, IBusinessInsightsCurrentMonthProfitabilitySummary>, UIBusinessInsightsCurrentMonthProfitabilitySummary>(DataRecord.Actual); }
        }

        public IEnumerable<UIBusinessInsightsCurrentMonthProfitabilitySummary> Budget
        {
            get { return this.ConstructUIModelList<IBusinessInsightsCurrentMonthProfitabilitySummary, UIObjectList<UIBusinessInsightsCurrentMonthProfitabilitySummary, IBusinessInsightsCurrentMonthProfitabilitySummary>, UIBusinessInsightsCurrentMonthProfitabilitySummary>(DataRecord.Budget); }
        }
        #endregion
    }
}
