using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// A row of the cash flow worksheet: money due in or out on a date, or (with neither) the
    /// account balance the worksheet starts from; the amount and the cash available are worked out on it.
    /// </summary>
    public interface IBusinessInsightsCashFlowWorksheetSummary
    {
        DateTime DueDate { get; }
        string Description { get; }
        string CardName { get; }
        decimal? MoneyIn { get; }
        decimal? MoneyOut { get; }
        decimal? Amount { get; set; }
        decimal? CashAvailable { get; set; }
    }
}
