using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// An amount expected in one month; the estimate as a whole gives, month by month, the money
    /// coming in and going out and the cash that leaves.
    /// </summary>
    public interface IBusinessInsightsCashPositionEstimateSummary
    {
        DateTime Month { get; }
        decimal Amount { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringIncome { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingInvoiceDue { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> EstimatedPayroll { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringExpenses { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingBillsDue { get; }
        IEnumerable<IBusinessInsightsCashPositionEstimateSummary> NetCash { get; }
    }
}
