/*
 * Searches transactions for a card. The controller creates its view on initialisation. The view
 * reads the parent's SearchFilter, which must already be set, and queries
 * IPresentationFindTransactionService instead of ObjectService. It passes the card id, date range,
 * journal type, ID and amount ranges, memo/payee text and the base class's period-13 option, then
 * filters out some rows.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using System.ComponentModel;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsCardController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view keeps this controller as its parent and reads its SearchFilter whenever
            // DoWork runs.
            _presentationController = new FindTransactionsCardControllerView(this);
        }

        public FindTransactionsCardControllerView ViewController
        {
            get { return (FindTransactionsCardControllerView)base.ViewController; }
        }
    }

    public class FindTransactionsCardControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsCardController _parentController;

        internal FindTransactionsCardControllerView(FindTransactionsCardController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A row is kept if its credit or debit is non-zero, or if it is void, so only non-void
            // rows with both amounts zero are dropped. For example, void with 0/0 is kept and
            // non-void with 0/0 is dropped. The filter is deferred until e.Result is enumerated.
            e.Result = PresentationFindTransactionService.FindTransactionsByCard(_parentController.SearchFilter.CardID,
                                                                _parentController.SearchFilter.FromDate,
                                                                _parentController.SearchFilter.ToDateEndOfDay,
                                                                _parentController.SearchFilter.SearchJournalType,
                                                                _parentController.SearchFilter.FromID,
                                                                _parentController.SearchFilter.ToID,
                                                                _parentController.SearchFilter.FromAmount,
                                                                _parentController.SearchFilter.ToAmount,
                                                                _parentController.SearchFilter.MemoPayee,
                                                                _parentController.FilterPeriod13Option()).Where(x => (x.Credit != decimal.Zero || x.Debit != decimal.Zero) || x.IsVoid);
        }

        private IPresentationFindTransactionService PresentationFindTransactionService
        {
            // CreateService is called on every access; no instance is cached.
            get { return Context.CreateService<IPresentationFindTransactionService>(); }
        }
    }
}
