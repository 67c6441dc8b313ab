/*
 * Loads the top selling items from the start of a chosen financial year, filtered by display
 * options and by whether inactive items are included. DisplayOptions, IncludesInactiveItems and
 * CurrentFinancialYear each store their value and then call ResetData(true). Changing any one of
 * them therefore reloads the list with all three current values. The year falls back to the
 * context's current fiscal year while its field is zero.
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
    public class BusinessInsightsTopSellingItemsController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsTopSellingItemsSummary, UIBusinessInsightsTopSellingItemsSummary>
    {
        /// <summary>
        /// Holds the enum's default value until DisplayOptions is set.
        /// </summary>
        SellingItemsDisplayOptions _displayOptions;
        int _currentFinancialYear;
        /// <summary>
        /// Inactive items are included until a caller turns this off.
        /// </summary>
        bool _includesInactiveItems = true;
        public BusinessInsightsTopSellingItemsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public SellingItemsDisplayOptions DisplayOptions
        {
            get { return _displayOptions; }
            set
            {
                _displayOptions = value;
                // Each setter resets even when the value is unchanged, because none of them
                // compares the old value with the new one.
                ResetData(true);
            }
        }

        public bool IncludesInactiveItems
        {
            get
            {
                return _includesInactiveItems;
            }
            set
            {
                _includesInactiveItems = value;
                ResetData(true);
            }
        }
        protected override IEnumerable<IBusinessInsightsTopSellingItemsSummary> GetDataObjectList()
        {
            DateTime startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetTopSellingItems(startDate, DisplayOptions, IncludesInactiveItems);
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
