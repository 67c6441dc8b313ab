/*
 * Loads cumulative income, expenses and profit series for one financial year and exposes each
 * series as a UI list. GetDataObjectList turns CurrentFinancialYear and the context's last fiscal
 * month into a start date and passes it to the service's cumulative graph call.
 * CurrentFinancialYear defaults to the context year; setting it stores the new year and calls
 * ResetData(true). Expenses, Income and Profit all read the first loaded record.
 */
#region Imports
using System.Collections.Generic;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    public class BusinessInsightsCumulativeIncomeExpensesPLController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCumulativePLCollection, UIBusinessInsightsCumulativeIncomeExpensesPLCollection>
    {
        /// <summary>
        /// Zero means no year has been chosen; the getter then replaces it with the context's
        /// current fiscal year.
        /// </summary>
        int _currentFinancialYear;
        public BusinessInsightsCumulativeIncomeExpensesPLController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCumulativePLCollection> GetDataObjectList()
        {
            // The start date depends on both the selected year and the context's last fiscal
            // month, so a change to either changes the range sent to the service.
            var startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetCumulativeIncomeExpensesProfitGraph(startDate);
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
                // Runs after the field is stored, so a reload started by the reset builds its
                // start date from the new year; storing 0 makes the getter fall back to the
                // context's current fiscal year.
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

        UIBusinessInsightsCumulativeIncomeExpensesPLCollection DataRecord
        {
            get
            {
                // Element 0 only, so reading Expenses, Income or Profit needs at least one loaded
                // record.
                return DataList[0];
            }
        }

        public IEnumerable<UIBusinessInsightsCumulativeIncomeExpensesPLSummary> Expenses
        {
            get
            {
                return ConstructUIModelList<IBusinessInsightsCumulativePLSummary, UIObjectList<UIBusinessInsightsCumulativeIncomeExpensesPLSummary, IBusinessInsightsCumulativePLSummary>, UIBusinessInsightsCumulativeIncomeExpensesPLSummary>(DataRecord.Expenses);
            }
        }

        public IEnumerable<UIBusinessInsightsCumulativeIncomeExpensesPLSummary> Income
        {
            get
            {
                return ConstructUIModelList<IBusinessInsightsCumulativePLSummary, UIObjectList<UIBusinessInsightsCumulativeIncomeExpensesPLSummary, IBusinessInsightsCumulativePLSummary>, UIBusinessInsightsCumulativeIncomeExpensesPLSummary>(DataRecord.Income);
            }
        }

        public IEnumerable<UIBusinessInsightsCumulativeIncomeExpensesPLSummary> Profit
        {
            get
            {
                return ConstructUIModelList<IBusinessInsightsCumulativePLSummary, UIObjectList<UIBusinessInsightsCumulativeIncomeExpensesPLSummary, IBusinessInsightsCumulativePLSummary>, UIBusinessInsightsCumulativeIncomeExpensesPLSummary>(DataRecord.Profit);
            }
        }
    }
}
