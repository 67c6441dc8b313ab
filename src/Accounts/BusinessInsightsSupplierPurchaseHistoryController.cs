/*
 * Loads supplier purchase history from the start of the context's current financial year, in the
 * same way as the customer sales history controller. The year and the last fiscal month are read
 * from the accounting properties on every load and cannot be set here. The base flag
 * LoadDataOnBackgroundWorker is set to true.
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
    public class BusinessInsightsSupplierPurchaseHistoryController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsSupplierPurchaseHistorySummary, UIBusinessInsightsSupplierPurchaseHistorySummary>
    {
        public BusinessInsightsSupplierPurchaseHistoryController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IBusinessInsightsSupplierPurchaseHistorySummary> GetDataObjectList()
        {
            DateTime startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetSupplierPurchaseHistory(startDate);
        }

        /// <summary>
        /// Uncached, so each load sees the context's fiscal year as it stands at that moment.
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
