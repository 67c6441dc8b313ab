/*
 * Searches transactions for an inventory item and supplies the item's beginning balance. The
 * controller creates its view on initialisation. The view's DoWork reads the parent's
 * SearchFilter, which must already be set, and passes the item id, date range, journal type, ID
 * and amount ranges, memo/payee text and the base class's period-13 option to the presentation
 * service.
 */
using System;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsItemController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view reads this controller's SearchFilter on every run.
            _presentationController = new FindTransactionsItemControllerView(this);
        }

        public FindTransactionsItemControllerView ViewController
        {
            get { return (FindTransactionsItemControllerView)base.ViewController; }
        }

        public decimal GetItemBeginningBalance(int itemId, DateTime dateFrom)
        {
            // A new IPresentationInventoryService is created for each call.
            return Context.CreateService<IPresentationInventoryService>().GetItemBeginningBalance(itemId, dateFrom);
        }
    }

    public class FindTransactionsItemControllerView : SimplePresentationController<IPresentationService, UIFindTransactionDebitCreditSummary, IFindTransactionDebitCredit>
    {
        private readonly FindTransactionsItemController _parentController;

        internal FindTransactionsItemControllerView(FindTransactionsItemController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // The service result is stored as returned. Unlike some other views, no rows are
            // filtered out, so zero-amount rows and void rows all remain.
            e.Result = ObjectService.FindTransactionsByItem(_parentController.SearchFilter.ItemID,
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
