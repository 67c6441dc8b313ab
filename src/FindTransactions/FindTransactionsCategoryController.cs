/*
 * Searches transactions for a category. On initialisation the controller builds a view that points
 * back to it. The view's DoWork reads the parent's SearchFilter, which must be set first, and
 * calls the presentation service with the category id, date range, journal type, ID and amount
 * ranges, memo/payee text and the base class's period-13 option. It then drops rows that are
 * neither non-zero nor void.
 */
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsCategoryController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view reads this controller's SearchFilter and FilterPeriod13Option on each run.
            _presentationController = new FindTransactionsCategoryControllerView(this);
        }

        public FindTransactionsCategoryControllerView ViewController
        {
            get { return (FindTransactionsCategoryControllerView)base.ViewController; }
        }
    }


    public class FindTransactionsCategoryControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsCategoryController _parentController;

        internal FindTransactionsCategoryControllerView(FindTransactionsCategoryController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A row is kept if its credit or debit is non-zero, or if it is void. A non-void row
            // with debit 0 and credit 0 is dropped, while a void 0/0 row stays. The Where is
            // evaluated lazily when e.Result is enumerated.
            e.Result = ObjectService.FindTransactionsByCategory(_parentController.SearchFilter.CategoryID,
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
    }
}
