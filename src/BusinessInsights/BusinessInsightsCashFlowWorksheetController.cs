/*
 * Builds a cash flow worksheet for one account from service rows for AccountId, looking
 * DayToLookAhead days ahead from the client's today. The rows are sorted by DueDate and cached in
 * list. WorksheetView shows only rows with money moving in or out, and CashNeedsView recomputes a
 * running cash balance over every cached row. Both views load the cache on first use, and Reset
 * clears it so the next read fetches again. Assigning WorksheetView rebuilds the cache from the
 * given rows plus the kept balance rows.
 */
using System;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.BusinessInsights
{
    public class BusinessInsightsCashFlowWorksheetController : BaseControllerBusinessObject<IPresentationBusinessInsightsService, IBusinessInsightsCashFlowWorksheetSummary, UIBusinessInsightsCashFlowWorksheetSummary>
    {
        /// <summary>
        /// Cached rows sorted by DueDate; null means they are not yet loaded and the next view read
        /// calls GetDate.
        /// </summary>
        private IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> list = null;
        /// <summary>
        /// Rows with neither MoneyIn nor MoneyOut, filtered from list when it is loaded and merged
        /// back in when WorksheetView is assigned.
        /// </summary>
        private IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> balanceList = null;
        public BusinessInsightsCashFlowWorksheetController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        public int AccountId { get; set; }
        public int DayToLookAhead { get; set; }
        public void Reset()
        {
            list = null;
        }

        protected override IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> GetDataObjectList()
        {
            DateTime fromDate = DateUtility.TodayForClient.Invoke();
            IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> summaryList = ObjectService.GetWorksheet(AccountId, DayToLookAhead, fromDate);
            return summaryList;
        }

        private void GetDate()
        {
            IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> resultCollection = GetDataObjectList();
            // Sorting by DueDate here gives CashNeedsView the date order its running balance
            // depends on.
            list = ConstructUIModelList<IBusinessInsightsCashFlowWorksheetSummary, UIObjectList<UIBusinessInsightsCashFlowWorksheetSummary, IBusinessInsightsCashFlowWorksheetSummary>, UIBusinessInsightsCashFlowWorksheetSummary>(resultCollection.OrderBy(s => s.DueDate));
            balanceList = list.Where(s => !s.MoneyIn.HasValue && !s.MoneyOut.HasValue);
        }

        public IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> WorksheetView
        {
            get
            {
                if (list == null) { GetDate(); };
                List<IBusinessInsightsCashFlowWorksheetSummary> summary = list.Where(s => s.MoneyIn.HasValue || s.MoneyOut.HasValue).OrderBy(s => s.DueDate).ToList();
                return summary;
            }
            set
            {
                // Replaces the cache with the balance rows plus the given rows, sorted again by
                // DueDate; Union drops any item equal to one already included.
                list= balanceList.Union(value).OrderBy(s => s.DueDate);
            }
        }

        public IEnumerable<IBusinessInsightsCashFlowWorksheetSummary> CashNeedsView
        {
            get { 
                if (list == null) { GetDate(); };
                int i = 0 ;

                decimal pastCashAvailable = 0;

                foreach (IBusinessInsightsCashFlowWorksheetSummary summary in list)
                {
                    // The first row keeps its own CashAvailable as the opening balance. Each later
                    // row adds its Amount to the previous balance; for example, opening
                    // 100, in 30, out 10 gives Amount 20 and CashAvailable 120.
                    if (i > 0)
                    {
                        // A missing MoneyIn or MoneyOut counts as 0, so a row with only MoneyOut
                        // 10 gets Amount -10.
                        summary.Amount = (summary.MoneyIn.HasValue ? summary.MoneyIn : 0) - (summary.MoneyOut.HasValue ? summary.MoneyOut : 0);
                        summary.CashAvailable = pastCashAvailable + (summary.Amount.HasValue ? summary.Amount.Value : 0);
                    }

                    // A null CashAvailable carries forward as 0. The loop writes Amount and
                    // CashAvailable into the cached row objects themselves.
                    pastCashAvailable = summary.CashAvailable.HasValue ? summary.CashAvailable.Value : 0;

                    i++;
                }

                return list.ToList ();
            }
        }

    }
}
