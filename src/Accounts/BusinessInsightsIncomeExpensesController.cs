/*
 * Loads income and expenses graph data for one financial year into the same collection type the
 * cumulative controller uses, and exposes the Income and Expenses series. GetDataObjectList
 * derives a start date from CurrentFinancialYear and the context's last fiscal month, then calls
 * the service's income expenses graph method. Setting CurrentFinancialYear stores the year and
 * calls ResetData(true), and both series read the first loaded record.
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
    public class BusinessInsightsIncomeExpensesController : BaseControllerObjects<IPresentationBusinessInsightsService, IBusinessInsightsCumulativePLCollection, UIBusinessInsightsCumulativeIncomeExpensesPLCollection>
    {
        /// <summary>
        /// Zero stands for no chosen year; on read, the getter swaps it for the context's current
        /// fiscal year.
        /// </summary>
        int _currentFinancialYear;
        public BusinessInsightsIncomeExpensesController()
        {
            LoadDataOnBackgroundWorker = false;
        }

        protected override IEnumerable<IBusinessInsightsCumulativePLCollection> GetDataObjectList()
        {
            var startDate = DateUtility.GetStartOfFinancialYear(CurrentFinancialYear, LastFinancialMonth);
            return ObjectService.GetIncomeExpensesGraph(startDate);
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
                // Called after the field is set, so a reload builds its start date from the new
                // year; storing 0 makes the context year apply again.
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
                // Needs at least one loaded record, since Income and Expenses both index element
                // 0.
                return DataList[0];
            }
        }

        public IEnumerable<UIBusinessInsightsCumulativeIncomeExpensesPLSummary> Expenses
        {
            get
            {
                // Makes a new UI list on each read; this class caches nothing.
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
    }
}
