using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A transaction the cash position estimate counts: its month and kind, and the money it brings in or takes out.</summary>
    public interface IBusinessInsightsCashPositionEstimateDetailSummary
    {
        DateTime Month { get; }
        string Category { get; }
        string Description { get; }
        string CardName { get; }
        DateTime DueDate { get; }
        decimal MoneyIn { get; }
        decimal MoneyOut { get; }
    }
}
