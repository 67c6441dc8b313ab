using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Which of an account's statement lines the match screen lists, dated in the range when it has one.</summary>
    public interface IBankFeedsMatchTransactionFilter
    {
        int? AccountId { get; set; }
        BankFeedMatchTransactionFilterType SelectedTransactionType { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
    }
}
