using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which lines of an account are offered for a bank feed line: money in or out, dated up to a date, with text in their memo or reference.</summary>
    public interface IBankFeedsFindTransactionFilter
    {
        int AccountId { get; }
        string SearchText { get; }
        decimal Amount { get; }
        DateTime? DateTo { get; }
        bool IsCredit { get; }
    }
}
