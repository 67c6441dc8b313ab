/*
 * Read-only view of a bank feed statement line: its side, amounts, match date and match status.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public interface IUIBankFeedStatementLine
    {
        bool IsCredit { get; }
        DateTime? MatchedDate { get; }
        decimal? Deposit { get; }
        decimal? Withdrawal { get; }
        MatchStatus MatchStatus { get; }
    }
}
