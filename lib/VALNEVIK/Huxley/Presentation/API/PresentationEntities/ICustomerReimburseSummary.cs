using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// An expense bought for a customer's job that can be charged back to the customer: the
    /// transaction and line it was entered on, what was bought and its cost, and the item, activity
    /// or account a sale charges it with.
    /// </summary>
    public interface ICustomerReimburseSummary
    {
        /// <summary>The kind of transaction the expense was entered on.</summary>
        Type DomainType { get; }
        int EventId { get; }
        int LineId { get; }
        int JobId { get; }
        int? ItemId { get; }
        decimal? UnitCount { get; }
        string Description { get; }
        decimal? Cost { get; }
        int? ReimburseItemId { get; }
        int? ReimburseActivityId { get; }
        int? ReimburseAccountId { get; }
    }
}
