using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An account's matches for the match screen, its balances and the rules behind the proposals; after an approval, the approved journal lines.</summary>
    public interface IBankFeedsMatchTransactionContainer : IObjectContainer
    {
        DateTime? BankBalanceDate { get; }
        decimal? BankLatestClosingBalance { get; }
        decimal? CalculatedBalance { get; }
        IBankFeedMatchTransactions MatchTransactions { get; }
        IEnumerable<IBankFeedRule> AppliedTransactionRules { get; }
        IEnumerable<IBankFeedJournalLine> BankFeedJournalLines { get; }
    }
}
