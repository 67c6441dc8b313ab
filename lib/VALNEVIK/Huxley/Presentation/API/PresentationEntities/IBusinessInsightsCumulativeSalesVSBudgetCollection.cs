using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Sales of the last twelve months cumulated, actual and budgeted.</summary>
    public interface IBusinessInsightsCumulativeSalesVSBudgetCollection
    {
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Actual { get; }
        IEnumerable<IBusinessInsightsCumulativeSalesSummary> Budget { get; }
    }
}
