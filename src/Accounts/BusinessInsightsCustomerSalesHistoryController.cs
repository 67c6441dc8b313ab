/*
 * Loads customer sales history from the start of the context's current financial year. The year
 * and the last fiscal month are read fresh from the accounting properties on every load, and there
 * is no way to pick another year. It sets the base flag LoadDataOnBackgroundWorker to true.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCustomerSalesHistoryController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCustomerSalesHistorySummary, UIBusinessInsightsCustomerSalesHistorySummary>
    {
        public BusinessInsightsCustomerSalesHistoryController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IBusinessInsightsCustomerSalesHistorySummary> GetDataObjectList()
        {
            DateTime startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetCustomerSalesHistory(startDate);
        }

        /// <summary>
        /// Read-only and uncached, unlike the top-list controllers, so a change to the context's
        /// fiscal year is picked up on the next load.
        /// </summary>
        public int CurrentFinancialYear
        {
            get
            {
                return Context.AccountingProperties.CurrentFiscalYear;
            }
        }

        public int LastFinancialMonth
        {
            get
            {
                return Context.AccountingProperties.LastFiscalMonth;
            }
        }
    }
}
