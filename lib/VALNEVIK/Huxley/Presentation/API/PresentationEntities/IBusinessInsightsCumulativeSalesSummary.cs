using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Sales to the end of one month.</summary>
    public interface IBusinessInsightsCumulativeSalesSummary
    {
        DateTime Month { get; }
        decimal Amount { get; }
    }
}
