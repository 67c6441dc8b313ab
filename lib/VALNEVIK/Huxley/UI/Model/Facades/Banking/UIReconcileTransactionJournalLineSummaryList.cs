/*
 * Bindable list of reconcile rows, each built from its business object through the row's
 * single-argument constructor.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIReconcileTransactionJournalLineSummaryList : UIModelList<UIReconcileTransactionJournalLineSummary, IReconcileTransactionJournalLineSummary>
    {
    }
}
