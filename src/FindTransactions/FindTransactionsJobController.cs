/*
 * Searches transactions for a job. The controller creates a view that refers back to it. The
 * view's DoWork reads the parent's SearchFilter, which must be set first, and passes the job id,
 * date range, journal type, ID and amount ranges, memo/payee text and the base class's period-13
 * option to the presentation service. It keeps only rows with a non-zero amount or a void flag.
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
    public class FindTransactionsJobController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view reads this controller's SearchFilter and FilterPeriod13Option each time it
            // runs.
            _presentationController = new FindTransactionsJobControllerView(this);
        }

        public FindTransactionsJobControllerView ViewController
        {
            get { return (FindTransactionsJobControllerView)base.ViewController; }
        }
    }

    public class FindTransactionsJobControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsJobController _parentController;

        internal FindTransactionsJobControllerView(FindTransactionsJobController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A row survives if its credit or debit is non-zero, or if it is void. For example, a
            // non-void 0/0 row is dropped and a void 0/0 row is kept. The Where runs lazily when
            // e.Result is enumerated.
            e.Result = ObjectService.FindTransactionsByJob(_parentController.SearchFilter.JobID,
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
