/*
 * Declares a search for unreconciled journal transactions for the bank feeds screen.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IBankFeedsFindTransactionContext : IUIContext
    {
        IBankFeedsFindTransactionContainer GetUnreconciledJournalTransactions(IBankFeedsFindTransactionFilter filter);
    }
}
