/*
 * Holds the unreconciled journal line summaries for a bank feed transaction search as a settable
 * sequence that starts null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BankFeedsFindTransactionContainer : IBankFeedsFindTransactionContainer
    {
        public IEnumerable<IBankFeedsFindTransactionJournalLineSummary> UnreconciledJournalLinesList { get; set; }
    }
}
