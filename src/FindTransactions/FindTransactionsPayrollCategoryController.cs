/*
 * Searches transactions for a payroll category, optionally narrowed by employee. On initialisation
 * the controller creates a view that points back to it. The view's DoWork reads the parent's
 * SearchFilter, which must be set first, and passes the payroll category id, employee id, date
 * range, journal type, ID and amount ranges, memo/payee text and the base class's period-13 option
 * to the presentation service. The result is kept as returned.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsPayrollCategoryController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view reads this controller's SearchFilter and FilterPeriod13Option on every run.
            _presentationController = new FindTransactionsPayrollCategoryControllerView(this);
        }

        public FindTransactionsPayrollCategoryControllerView ViewController
        {
            get { return (FindTransactionsPayrollCategoryControllerView)base.ViewController; }
        }
    }

    public class FindTransactionsPayrollCategoryControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsPayrollCategoryController _parentController;

        internal FindTransactionsPayrollCategoryControllerView(FindTransactionsPayrollCategoryController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // Unlike the category search, EmployeeID is passed along with PayrollCategoryID. The
            // result is stored as the service returns it, with no Where, so zero-amount and void
            // rows are not removed here.
            e.Result = ObjectService.FindTransactionsByPayrollCategory(_parentController.SearchFilter.PayrollCategoryID,
                                                                       _parentController.SearchFilter.EmployeeID,
                                                                       _parentController.SearchFilter.FromDate,
                                                                       _parentController.SearchFilter.ToDateEndOfDay,
                                                                       _parentController.SearchFilter.SearchJournalType,
                                                                       _parentController.SearchFilter.FromID,
                                                                       _parentController.SearchFilter.ToID,
                                                                       _parentController.SearchFilter.FromAmount,
                                                                       _parentController.SearchFilter.ToAmount,
                                                                       _parentController.SearchFilter.MemoPayee,
                                                                       _parentController.FilterPeriod13Option());
        }
    }
}
