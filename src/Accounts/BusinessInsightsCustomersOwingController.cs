/*
 * Loads the customers owing money as at the client's today, keeps a separately fetched total owed,
 * and offers aged receivables on demand. The total is fetched lazily on first read and fetched
 * again whenever the base controller resets data, so it follows the list after a reload.
 * GetAgedReceivableSummary bypasses DataList and calls the service directly, with the past-due
 * method and the company's ageing preferences, each time it is called.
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
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCustomersOwingController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCustomersOwingSummary, UIBusinessInsightsCustomersOwingSummary>
    {
        /// <summary>
        /// Null means the total has not been fetched yet; a total of zero is still a cached value.
        /// </summary>
        decimal? _owedAmountTotal;
        public BusinessInsightsCustomersOwingController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public decimal OwedAmountTotal
        {
            get
            {
                if (_owedAmountTotal == null)
                {
                    _owedAmountTotal = ObjectService.GetCustomerOwedAmountTotal();
                }

                return _owedAmountTotal.Value;
            }
        }

        protected override IEnumerable<IBusinessInsightsCustomersOwingSummary> GetDataObjectList()
        {
            DateTime userToday = DateUtility.TodayForClient();
            return ObjectService.GetCustomersOwing(userToday);
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            base.OnResetData(repopulateOnly);
            // Runs after the base reset and replaces the cached total at once, rather than
            // clearing it for the getter to refetch.
            _owedAmountTotal = ObjectService.GetCustomerOwedAmountTotal();
        }

        public IEnumerable<IBusinessInsightsAgedReceivableSummary> GetAgedReceivableSummary()
        {
            DateTime userToday = DateUtility.TodayForClient();

            return ObjectService.GetAgedReceivables(ReceivablesAgingMethod.PastDue, CompanyPreferences.UseDailyAgeing, CompanyPreferences.DaysInFirstAgePeriod, CompanyPreferences.DaysInSecondAgePeriod, CompanyPreferences.DaysInThirdAgePeriod, CompanyPreferences.IdentifyAgeByMonthNumber, userToday);
        }

        public bool IsDailyAgeing()
        {
            return CompanyPreferences.UseDailyAgeing;
        }
    }
}
