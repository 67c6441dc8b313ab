using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The transaction journal screen's session: the posted journal lines of a period, and how many documents are linked to each transaction.</summary>
    public class TransactionJournalContext : UIContext, ITransactionJournalContext
    {
        public TransactionJournalContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The journal the screen was opened on (Pay Superannuation's, by its kind of event), whose lines alone it lists; none for every line.</summary>
        public VALNEVIK.Huxley.API.Enums.BusinessEventOfType? Journal { get; set; }

        /// <summary>
        /// The posted lines of the range (of the journal opened on, if any). The journal screen asks with OnlyPeriod13 when it wants
        /// every line, year-end adjustments included, and narrows them itself.
        /// </summary>
        public TransactionJournalResult GetTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return new TransactionJournalResult
            {
                JournalTransactionList = CreateService<IPresentationFindTransactionService>().FindTransactionsByAccount(accountId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option == Period13Options.OnlyPeriod13 ? Period13Options.IncludeBoth : period13Option)
                    .Where(l => Journal == null || l.BusinessEventType == Journal).ToList()
            };
        }

        public IDictionary<string, int> GetAttachmentCount(string relationshipKey, List<string> uids)
        {
            var links = Database.Table<LinkedDocument>();
            return uids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }
    }
}
