/*
 * Read-only view of one month of a cash position estimate: a total amount plus six breakdowns.
 * Every property reads the wrapped business object on each access. The breakdowns are returned as
 * raw business-interface enumerables, not wrapped as UI objects. Each breakdown entry has the same
 * IBusinessInsightsCashPositionEstimateSummary type as the parent, so an entry carries its own
 * month, amount and breakdown properties.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCashPositionEstimateSummary : UIObject<IBusinessInsightsCashPositionEstimateSummary>
    {
        public UIBusinessInsightsCashPositionEstimateSummary()
        {
        }

        public UIBusinessInsightsCashPositionEstimateSummary(IBusinessInsightsCashPositionEstimateSummary summary) : base(summary)
        {
        }

        public DateTime Month => BusinessObject.Month;

        public decimal Amount => BusinessObject.Amount;

        /// <summary>
        /// This is the business object's enumerable as it stands, not a copy, so callers see
        /// whatever that object holds.
        /// </summary>
        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringIncome => BusinessObject.RecurringIncome;

        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingInvoiceDue => BusinessObject.OutstandingInvoiceDue;

        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> EstimatedPayroll => BusinessObject.EstimatedPayroll;

        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> RecurringExpenses => BusinessObject.RecurringExpenses;

        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> OutstandingBillsDue => BusinessObject.OutstandingBillsDue;

        public IEnumerable<IBusinessInsightsCashPositionEstimateSummary> NetCash => BusinessObject.NetCash;
    }
}
