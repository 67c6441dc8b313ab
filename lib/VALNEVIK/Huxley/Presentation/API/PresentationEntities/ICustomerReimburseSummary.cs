using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A line of a spend money or bill spent on a job of the customer, to be charged on to them.</summary>
    public interface ICustomerReimburseSummary
    {
        /// <summary>The entity type of the transaction the line is on.</summary>
        Type DomainType { get; }
        int EventId { get; }
        /// <summary>The line's place on its transaction.</summary>
        int LineId { get; }
        int? JobId { get; }
        string JobNumber { get; }
        string EventNumber { get; }
        DateTime Date { get; }
        string Memo { get; }
        /// <summary>What was spent, before tax.</summary>
        decimal? Cost { get; }
        decimal? ReimburseAmount { get; set; }
    }
}
