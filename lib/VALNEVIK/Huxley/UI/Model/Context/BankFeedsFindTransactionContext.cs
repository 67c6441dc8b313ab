using System;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The find transaction screen's context: the account's posted lines not yet reconciled that a bank feed line could be matched to.</summary>
    public class BankFeedsFindTransactionContext : UIContext, IBankFeedsFindTransactionContext
    {
        public BankFeedsFindTransactionContext(IUIContext context) : base(context)
        {
        }

        /// <summary>Lines on the statement line's side (money in for a deposit, out for a withdrawal), dated up to its date, with the search text in their memo or reference.</summary>
        public IBankFeedsFindTransactionContainer GetUnreconciledJournalTransactions(IBankFeedsFindTransactionFilter filter)
        {
            var lines = BankLines.Of(Database, filter.AccountId)
                .Where(p => !p.Value.ReconciledDate.HasValue && (filter.DateTo == null || p.Key.Date.Date <= filter.DateTo.Value.Date))
                .Select(p => new { Line = p.Key, Row = p.Value, Effect = BankLines.Effect(Database, filter.AccountId, p.Key) })
                .Where(l => l.Effect != 0 && (l.Effect > 0) == filter.IsCredit)
                .Where(l => string.IsNullOrEmpty(filter.SearchText) || (l.Line.Memo ?? string.Empty).IndexOf(filter.SearchText, StringComparison.OrdinalIgnoreCase) >= 0 || (l.Line.IdNumber ?? string.Empty).IndexOf(filter.SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(l => (IBankFeedsFindTransactionJournalLineSummary)new BankFeedsFindTransactionJournalLineSummary
                {
                    JournalLineId = l.Row.Id,
                    BusinessEventId = l.Line.BusinessEventId,
                    EventId = l.Line.IdNumber,
                    DateOccurred = l.Line.Date,
                    Description = l.Line.Memo,
                    Amount = Math.Abs(l.Effect)
                }).ToList();
            return new BankFeedsFindTransactionContainer { UnreconciledJournalLinesList = lines };
        }
    }
}
