/*
 * Gives the estimated cash amount for one month and breaks it down into six lists: recurring
 * income, outstanding invoices due, estimated payroll, recurring expenses, outstanding bills due
 * and net cash. Each list holds summaries of this same type, so an estimate can nest further
 * estimates.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCashPositionEstimateSummary : IBusinessInsightsCashPositionEstimateSummary
    {
        public DateTime Month { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Every breakdown list starts empty rather than null, so callers can enumerate it without
        /// a null check.
        /// </summary>
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringIncome { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingInvoiceDue { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> EstimatedPayroll { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringExpenses { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingBillsDue { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> NetCash { get; set; } = new List<IBusinessInsightsCashPositionEstimateSummary>();
    }
}
