/*
 * Describes one reimbursable line of an event for a job. It holds the event's domain type, the
 * event and line ids, an optional item, count, cost and description, and the item, activity or
 * account used for reimbursement.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class CustomerReimburseSummary : ICustomerReimburseSummary
    {
        public Type DomainType { get; set; }
        public int EventId { get; set; }
        public int LineId { get; set; }
        public int JobId { get; set; }
        public int? ItemId { get; set; }
        public decimal? UnitCount { get; set; }
        public string Description { get; set; }
        public decimal? Cost { get; set; }
        public int? ReimburseItemId { get; set; }
        public int? ReimburseActivityId { get; set; }
        public int? ReimburseAccountId { get; set; }
    }
}
