/*
 * Loads the suppliers owed money as at the client's today, keeps a separately fetched total owed,
 * and offers aged payables on demand, in the same way as the customers owing controller. The total
 * is cached in a nullable field. It is fetched on first read and replaced after every base data
 * reset. GetAgedPayableSummary calls the service directly, with the past-due method and the
 * company's ageing preferences, outside the DataList path.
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
    public class BusinessInsightsSuppliersOwedController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsSuppliersOwedSummary, UIBusinessInsightsSuppliersOwedSummary>
    {
        /// <summary>
        /// Null marks a total that has not been fetched yet; zero is a valid cached amount.
        /// </summary>
        decimal? _owedAmountTotal;
        public BusinessInsightsSuppliersOwedController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public decimal OwedAmountTotal
        {
            get
            {
                if (_owedAmountTotal == null)
                {
                    _owedAmountTotal = ObjectService.GetSuppliersOwedAmountTotal();
                }

                return _owedAmountTotal.Value;
            }
        }

        protected override IEnumerable<IBusinessInsightsSuppliersOwedSummary> GetDataObjectList()
        {
            DateTime userToday = DateUtility.TodayForClient();
            return ObjectService.GetSuppliersOwed(userToday);
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            base.OnResetData(repopulateOnly);
            // Refetched only after the base reset has run, which keeps the total in step with the
            // reloaded list.
            _owedAmountTotal = ObjectService.GetSuppliersOwedAmountTotal();
        }

        public IEnumerable<IBusinessInsightsAgedPayableSummary> GetAgedPayableSummary()
        {
            DateTime userToday = DateUtility.TodayForClient();

            return ObjectService.GetAgedPayables(PayablesAgingMethod.PastDue, CompanyPreferences.UseDailyAgeing, CompanyPreferences.DaysInFirstAgePeriod, CompanyPreferences.DaysInSecondAgePeriod, CompanyPreferences.DaysInThirdAgePeriod, CompanyPreferences.IdentifyAgeByMonthNumber, userToday);
        }

        public bool IsDailyAgeing()
        {
            return CompanyPreferences.UseDailyAgeing;
        }
    }
}
