using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The expense accounts most spent on, actual and budgeted.</summary>
    public interface IBusinessInsightsTopSpendingCollection
    {
        IEnumerable<IBusinessInsightsTopSpendingSummary> Actual { get; }
        IEnumerable<IBusinessInsightsTopSpendingSummary> Budget { get; }
    }
}
