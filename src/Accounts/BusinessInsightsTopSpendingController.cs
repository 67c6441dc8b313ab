/*
 * Loads the top-spending graph for a chosen financial year, optionally including cost of sales,
 * and exposes the first loaded record's actual and budget summaries as UI model lists. The query
 * date is the start of the selected financial year, derived from the year and the context's last
 * fiscal month. The year defaults lazily to the context's current fiscal year. Changing the year
 * or the cost-of-sales flag calls ResetData(true), so the next load uses the new values. Actual
 * and Budget return empty lists when nothing has been loaded.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.Framework.Presenters;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;
using System.Linq;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsTopSpendingController : BaseControllerObjects<
            IPresentationBusinessInsightsService,
        IBusinessInsightsTopSpendingCollection,
        UIBusinessInsightsTopSpendingCollection>
    {
        /// <summary>
        /// Zero means not yet chosen, so the getter falls back to the context's current fiscal
        /// year.
        /// </summary>
        private int _currentFinancialYear;
        /// <summary>
        /// Starts as true, so the first load includes cost of sales unless a caller turns it off.
        /// </summary>
        private bool _includesCostOfSales = true;

        public BusinessInsightsTopSpendingController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IBusinessInsightsTopSpendingCollection> GetDataObjectList()
        {
            // The year and the last fiscal month together fix where the financial year starts, and
            // that start date is what the service receives.
            var currentDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetTopSpendingGraph(currentDate, _includesCostOfSales);
        }

        public int CurrentFinancialYear
        {
            get
            {
                // Setting the year to 0 makes the next read pick up the context's current fiscal
                // year again.
                if (_currentFinancialYear == 0)
                {
                    _currentFinancialYear = Context.AccountingProperties.CurrentFiscalYear;
                }
                return _currentFinancialYear;
            }
            set 
            {
                _currentFinancialYear = value;
                // Resetting here drops the data loaded for the old year, so the graph is reloaded
                // for the new one.
                ResetData(true); 
            }
        }
        
        /// <summary>
        /// Read from the context on every access and not cached, so it follows any change to the
        /// accounting properties.
        /// </summary>
        public int LastFinancialMonth => Context.AccountingProperties.LastFiscalMonth;

        #region Class properties

        /// <summary>
        /// Only the first element is used. Callers must check DataList.Count first, as Actual and
        /// Budget do.
        /// </summary>
        private UIBusinessInsightsTopSpendingCollection DataRecord
        {
            get { return DataList[0]; }
        }

        public IEnumerable<UIBusinessInsightsTopSpendingSummary> Actual
        {
            get
            {
                // With no loaded record an empty list is returned instead of indexing DataList, so
                // the view can bind before loading finishes.
                return DataList.Count <= 0 ? new List<UIBusinessInsightsTopSpendingSummary>() : this.ConstructUIModelList<IBusinessInsightsTopSpendingSummary, UIObjectList<UIBusinessInsightsTopSpendingSummary, IBusinessInsightsTopSpendingSummary>, UIBusinessInsightsTopSpendingSummary>(DataRecord.Actual);
            }
        }

        public IEnumerable<UIBusinessInsightsTopSpendingSummary> Budget
        {
            get
            {
                return DataList.Count <= 0 ? new List<UIBusinessInsightsTopSpendingSummary>() : this.ConstructUIModelList<IBusinessInsightsTopSpendingSummary, UIObjectList<UIBusinessInsightsTopSpendingSummary, IBusinessInsightsTopSpendingSummary>, UIBusinessInsightsTopSpendingSummary>(DataRecord.Budget);
            }
        }

        public bool IncludesCostOfSales
        {
            get { return _includesCostOfSales; }
            set 
            { 
                _includesCostOfSales = value;
                // Like the year setter, this discards loaded data so the next load queries with
                // the new flag.
                ResetData(true);
            }
        }

        #endregion
    }
}
