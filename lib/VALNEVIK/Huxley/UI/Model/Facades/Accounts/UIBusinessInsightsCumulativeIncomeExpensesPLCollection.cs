/*
 * Read-only view of cumulative profit and loss data, made of three series: income, expenses and
 * profit. Each series is returned as the business object's own
 * IBusinessInsightsCumulativePLSummary enumerable, not as UI wrappers. A single entry can be
 * wrapped with UIBusinessInsightsCumulativeIncomeExpensesPLSummary.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCumulativeIncomeExpensesPLCollection : UIObject<IBusinessInsightsCumulativePLCollection>
    {
        public UIBusinessInsightsCumulativeIncomeExpensesPLCollection()
        {
        }

        public UIBusinessInsightsCumulativeIncomeExpensesPLCollection(IBusinessInsightsCumulativePLCollection collection) : base(collection)
        {
        }

        public IEnumerable<IBusinessInsightsCumulativePLSummary> Income => BusinessObject.Income;

        public IEnumerable<IBusinessInsightsCumulativePLSummary> Expenses => BusinessObject.Expenses;

        public IEnumerable<IBusinessInsightsCumulativePLSummary> Profit => BusinessObject.Profit;
    }
}
