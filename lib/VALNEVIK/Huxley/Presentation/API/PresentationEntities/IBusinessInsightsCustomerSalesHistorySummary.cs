/*
 * Pairs a full DateTime Month with a decimal Amount for a customer's history.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Sales of one month.</summary>
    public interface IBusinessInsightsCustomerSalesHistorySummary
    {
        DateTime Month { get; }
        decimal Amount { get; }
    }
}
