/*
 * Runs an account-based transaction search and supplies an account's beginning balance. On
 * initialisation the controller creates its view, passing itself in. When the view's DoWork runs,
 * it reads the parent's SearchFilter, so SetSearchFilter must be called first. It passes the
 * filter fields and the base class's period-13 option to the presentation service, then drops some
 * rows from the result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsAccountController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view keeps this controller as its parent and reads its search filter on every
            // run.
            _presentationController = new FindTransactionsAccountControllerView(this);
        }

        public FindTransactionsAccountControllerView ViewController
        {
            get { return (FindTransactionsAccountControllerView)base.ViewController; }
        }

        public decimal GetAccountBeginningBalance(int accountId, DateTime dateFrom)
        {
            // A fresh IAccountService is created on each call; nothing is cached.
            return Context.CreateService<IAccountService>().GetBeginningBalance(accountId, dateFrom);
        }
    }

    public class FindTransactionsAccountControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsAccountController _parentController;

        /// <summary>
        /// The view holds no filter of its own; every search reads the parent's current
        /// SearchFilter.
        /// </summary>
        internal FindTransactionsAccountControllerView(FindTransactionsAccountController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A row is kept if its credit or debit is non-zero, or if it is not void, so only void
            // rows with both amounts zero are dropped. For example, void with debit 0 and credit 0
            // is dropped, void with debit 50 is kept, and non-void with both 0 is kept. The Where
            // is deferred, so it runs when e.Result is enumerated.
            e.Result = ObjectService.FindTransactionsByAccount(_parentController.SearchFilter.AccountID,
                                                     _parentController.SearchFilter.FromDate,
                                                     _parentController.SearchFilter.ToDateEndOfDay,
                                                     _parentController.SearchFilter.SearchJournalType,
                                                     _parentController.SearchFilter.FromID,
                                                     _parentController.SearchFilter.ToID,
                                                     _parentController.SearchFilter.FromAmount,
                                                     _parentController.SearchFilter.ToAmount,
                                                     _parentController.SearchFilter.MemoPayee,
                                                     _parentController.FilterPeriod13Option()).Where(x => (x.Credit != decimal.Zero || x.Debit != decimal.Zero) || !x.IsVoid);
        }
    }
}
