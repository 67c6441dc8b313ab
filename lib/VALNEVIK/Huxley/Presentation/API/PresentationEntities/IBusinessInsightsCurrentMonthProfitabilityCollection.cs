using System.Collections.Generic;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The month's actual and budgeted income, expenses and profit.</summary>
    public interface IBusinessInsightsCurrentMonthProfitabilityCollection
    {
        IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Actual { get; }
        IEnumerable<IBusinessInsightsCurrentMonthProfitabilitySummary> Budget { get; }
    }
}
