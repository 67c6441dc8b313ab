/*
 * Loads the top suppliers summary for a chosen financial year on a background worker.
 * GetDataObjectList turns the year and the last fiscal month into a start date. It then asks the
 * service for suppliers over the number of periods set in the accounting properties.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsTopSuppliersController :
        BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsTopSuppliersSummary, UIBusinessInsightsTopSuppliersSummary>
    {
        /// <summary>
        /// Zero means no year has been chosen yet; the getter then fills it from the context's
        /// current fiscal year.
        /// </summary>
        private int _currentFinancialYear;

        public BusinessInsightsTopSuppliersController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IBusinessInsightsTopSuppliersSummary> GetDataObjectList()
        {
            var startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetTopSuppliers(startDate, Context.AccountingProperties.NumberPeriods);
        }

        public int CurrentFinancialYear
        {
            get
            {
                if (_currentFinancialYear == 0)
                {
                    _currentFinancialYear = Context.AccountingProperties.CurrentFiscalYear;
                }
                return _currentFinancialYear;
            }
            // Setting 0 makes the next read fall back to the current fiscal year. ResetData(true)
            // follows the change, and since GetDataObjectList reads this property, data loaded
            // afterwards uses the new year.
            set
            {
                _currentFinancialYear = value;

                ResetData(true);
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
