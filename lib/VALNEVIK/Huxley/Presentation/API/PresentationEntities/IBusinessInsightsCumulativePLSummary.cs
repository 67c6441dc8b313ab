using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An amount for one month of the financial year.</summary>
    public interface IBusinessInsightsCumulativePLSummary
    {
        DateTime Month { get; }
        decimal Amount { get; }
    }
}
