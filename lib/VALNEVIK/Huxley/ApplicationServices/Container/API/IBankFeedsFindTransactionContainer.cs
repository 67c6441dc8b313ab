/*
 * Gives, read-only, the unreconciled journal line summaries a bank feed transaction can be matched
 * against.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IBankFeedsFindTransactionContainer : IObjectContainer
    {
        IEnumerable<IBankFeedsFindTransactionJournalLineSummary> UnreconciledJournalLinesList { get; }
    }
}
