/*
 * Loads a cash position estimate for a three-month window that starts on the first day of the
 * client's current month, then exposes its parts as UI lists. GetDataObjectList works out the
 * window and passes it to the business insights service, together with the IsPayrollApplicable
 * result, and the base controller holds what comes back in DataList. Each public list property
 * reads the first record of DataList and converts one of its sub-collections into UI models. So
 * none of them can be read until data has loaded.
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
    public class BusinessInsightsCashPositionEstimateController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCashPositionEstimateSummary, UIBusinessInsightsCashPositionEstimateSummary>
    {
        public BusinessInsightsCashPositionEstimateController()
        {
            // The cash position controllers set this base flag to false, while the history, owing
            // and top-list controllers set it to true.
            LoadDataOnBackgroundWorker = false;
        }

        public bool IsPayrollApplicable()
        {
            // True only when the compliance region is Australia and the product code is AO or AOP;
            // for any other region or product, false is passed to the service.
            return (Context.ProductProfile.ComplianceRegion == ComplianceRegion.Australia && (Context.ProductProfile.ProductCode == ProductCode.AO || Context.ProductProfile.ProductCode == ProductCode.AOP));
        }

        protected override IEnumerable<IBusinessInsightsCashPositionEstimateSummary> GetDataObjectList()
        {
            DateTime firstday = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());
            // The start is always the first of a month, so AddMonths never has to clamp the day: a
            // client day in month 5 gives a window from the first of month 5 to the first of month
            // 8.
            DateTime lastday = firstday.AddMonths(3); //3 months
            return ObjectService.GetCashPositionEstimate(IsPayrollApplicable(), firstday, lastday);
        }

        /// <summary>
        /// Indexes element 0 of DataList, so it needs loaded data with at least one record; every
        /// list property below goes through it.
        /// </summary>
        UIBusinessInsightsCashPositionEstimateSummary DataRecord { get { return DataList[0]; } }
        /// <summary>
        /// Calls ConstructUIModelList on every read, so each access builds a fresh UI list; this
        /// class caches nothing.
        /// </summary>
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> RecurringIncome { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.RecurringIncome); } }
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> OutstandingInvoiceDue { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.OutstandingInvoiceDue); } }
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> EstimatedPayroll { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.EstimatedPayroll); } }
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> RecurringExpenses { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.RecurringExpenses); } }
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> OutstandingBillsDue { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.OutstandingBillsDue); } }
        public IEnumerable<UIBusinessInsightsCashPositionEstimateSummary> NetCash { get { return ConstructUIModelList<IBusinessInsightsCashPositionEstimateSummary, UIObjectList<UIBusinessInsightsCashPositionEstimateSummary, IBusinessInsightsCashPositionEstimateSummary>, UIBusinessInsightsCashPositionEstimateSummary>(DataRecord.NetCash); } }
    }
}
