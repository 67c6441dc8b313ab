using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Monthly income, expenses and profit of a financial year.</summary>
    public interface IBusinessInsightsCumulativePLCollection
    {
        IEnumerable<IBusinessInsightsCumulativePLSummary> Income { get; }
        IEnumerable<IBusinessInsightsCumulativePLSummary> Expenses { get; }
        IEnumerable<IBusinessInsightsCumulativePLSummary> Profit { get; }
    }
}
