/*
 * Holds four separate sequences of the same cumulative sales row type, so each document kind is
 * read from its own property rather than filtered out of one list.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Quotes, orders, invoices and credit notes month by month.</summary>
    public interface IBusinessInsightsCumulativeSalesActivitiesCollection
    {
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Quote { get; }
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Order { get; }
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Invoice { get; }
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> CreditNote { get; }
    }
}
