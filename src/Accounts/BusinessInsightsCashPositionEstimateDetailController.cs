/*
 * Loads the line-level detail behind the cash position estimate over the same three-month window,
 * from the first of the client's current month, with the same Australia and AO/AOP payroll switch
 * as the summary controller. EstimateDetails turns the whole of DataList into one flat UI model on
 * first read, runs SetupUIModel on it, and returns that same instance on later reads.
 */
#region Imports
using System.Collections.Generic;
using System;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.API.Configuration;
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCashPositionEstimateDetailController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCashPositionEstimateDetailSummary, UIBusinessInsightsCashPositionEstimateDetailSummaryList, UIBusinessInsightsCashPositionEstimateDetailSummary>
    {
        /// <summary>
        /// Cache for EstimateDetails; it stays null until the property is first read.
        /// </summary>
        UIBusinessInsightsCashPositionEstimateDetailSummaryFlat _estimateDetails;

        public BusinessInsightsCashPositionEstimateDetailController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        public bool IsPayrollApplicable()
        {
            return (Context.ProductProfile.ComplianceRegion == ComplianceRegion.Australia && (Context.ProductProfile.ProductCode == ProductCode.AO || Context.ProductProfile.ProductCode == ProductCode.AOP));
        }

        protected override IEnumerable<IBusinessInsightsCashPositionEstimateDetailSummary> GetDataObjectList()
        {
            DateTime firstday = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());
            DateTime lastday = firstday.AddMonths(3); //3 months
            return ObjectService.GetCashPositionEstimateDetail(IsPayrollApplicable(), firstday, lastday);
        }

        public UIBusinessInsightsCashPositionEstimateDetailSummaryFlat EstimateDetails
        {
            get
            {
                if (_estimateDetails == null)
                {
                    // Converts the entire DataList, not only element 0 as the summary controller
                    // does.
                    _estimateDetails = ConstructUIModel<UIBusinessInsightsCashPositionEstimateDetailSummaryList, UIBusinessInsightsCashPositionEstimateDetailSummaryFlat>(DataList);
                    // Setup runs once, only when the model has just been built; later reads skip
                    // it and return the cached instance.
                    SetupUIModel(_estimateDetails);
                }
                return _estimateDetails;
            }
        }
    }
}
