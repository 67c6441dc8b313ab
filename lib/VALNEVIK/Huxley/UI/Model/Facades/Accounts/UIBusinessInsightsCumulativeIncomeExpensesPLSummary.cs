/*
 * Read-only view of one month's cumulative profit and loss amount. Both the month and the amount
 * are read from the wrapped business object on every access.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCumulativeIncomeExpensesPLSummary : UIObject<IBusinessInsightsCumulativePLSummary>
    {
        public UIBusinessInsightsCumulativeIncomeExpensesPLSummary()
        {
        }

        public UIBusinessInsightsCumulativeIncomeExpensesPLSummary(IBusinessInsightsCumulativePLSummary summary) : base(summary)
        {
        }

        public DateTime Month => BusinessObject.Month;

        public decimal Amount => BusinessObject.Amount;
    }
}
