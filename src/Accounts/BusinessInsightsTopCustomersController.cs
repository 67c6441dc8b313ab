/*
 * Loads the top customers from the start of a chosen financial year, and also passes the context's
 * number of periods to the service. CurrentFinancialYear defaults to the context year while its
 * field is zero. Setting it stores the year and then calls ResetData(true), so the list reloads
 * for that year.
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
    public class BusinessInsightsTopCustomersController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsTopCustomersSummary, UIBusinessInsightsTopCustomersSummary>
    {
        int _currentFinancialYear;

        public BusinessInsightsTopCustomersController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IBusinessInsightsTopCustomersSummary> GetDataObjectList()
        {
            DateTime startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            // NumberPeriods is read from the context on each load and cannot be set through this
            // controller.
            return ObjectService.GetTopCustomers(startDate, Context.AccountingProperties.NumberPeriods);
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
            set
            {
                _currentFinancialYear = value;
                // Comes after the assignment, so the reload uses the new year; storing 0 makes the
                // getter revert to the context year.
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
