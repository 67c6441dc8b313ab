/*
 * Has the same shape as the customer sales history row: a DateTime Month and a decimal Amount.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Purchases of one month.</summary>
    public interface IBusinessInsightsSupplierPurchaseHistorySummary
    {
        DateTime Month { get; }
        decimal Amount { get; }
    }
}
