/*
 * Searches transactions for an invoice and looks up its balance due. The controller gets the
 * balance from the lookup service by sale order id or by invoice id, returning zero when nothing
 * is found. The view reads the parent's SearchFilter and either searches by invoice date, searches
 * by invoice number and sale order, or returns an empty list. The filter must be set before DoWork
 * runs.
 */
using System.ComponentModel;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsInvoiceController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            _presentationController = new FindTransactionsInvoiceControllerView(this);
        }

        public FindTransactionsInvoiceControllerView ViewController
        {
            get { return (FindTransactionsInvoiceControllerView)base.ViewController; }
        }

        /// <summary>
        /// SaleOrderID is tried first, then InvoiceID. A null lookup result falls through to the
        /// next identifier. For example, if sale order 5 finds nothing and InvoiceID is 9, invoice
        /// 9's balance is returned. With no filter, no identifiers or no matches, the result is
        /// zero. Exceptions from the lookup service are not caught here.
        /// </summary>
        public decimal GetBalanceDue()
        {
            if (SearchFilter != null)
            {
                if (SearchFilter.SaleOrderID != null)
                {
                    var invoiceDetails = PresentationLookupService.GetInvoiceBySaleOrderId(SearchFilter.SaleOrderID.Value);
                    if (invoiceDetails != null)
                    {
                        return invoiceDetails.BalanceDue;
                    }
                }

                if (SearchFilter.InvoiceID != null)
                {
                    var invoiceDetails = PresentationLookupService.GetInvoiceBySaleEventId(SearchFilter.InvoiceID.Value);
                    if (invoiceDetails != null)
                    {
                        return invoiceDetails.BalanceDue;
                    }
                }
            }
            return decimal.Zero;
        }
    }

    public class FindTransactionsInvoiceControllerView : SimplePresentationController<IPresentationService, UIFindTransactionChargesPaymentsSummary, IFindTransactionChargesPayments>
    {
        private readonly FindTransactionsInvoiceController _parentController;

        internal FindTransactionsInvoiceControllerView(FindTransactionsInvoiceController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // The Date search type wins even when identifiers are also set.
            if (_parentController.SearchFilter.InvoiceSearchType == InvoiceSearchTypes.Date)
            {
                // A missing FromDate or ToDate defaults to the client's today, and the end date is
                // extended to the end of its day. With neither date set, the search covers today
                // only. The period-13 option is fixed to the current year here.
                e.Result = ObjectService.FindTransactionsByInvoiceDate(_parentController.SearchFilter.FromDate.GetValueOrDefault(DateUtility.TodayForClient()),
                    DateUtility.GetEndOfDay(_parentController.SearchFilter.ToDate.GetValueOrDefault(DateUtility.TodayForClient())),
                                                    _parentController.SearchFilter.SearchJournalType,
                                                    _parentController.SearchFilter.FromID, _parentController.SearchFilter.ToID,
                                                    _parentController.SearchFilter.FromAmount,
                                                    _parentController.SearchFilter.ToAmount,
                                                    _parentController.SearchFilter.MemoPayee,
                                                    Period13Options.IncludeCurrentYear);
            }
            else if (_parentController.SearchFilter.InvoiceID != null || _parentController.SearchFilter.SaleOrderID != null)
            {
                // Either identifier may be null here, but at least one is set.
                e.Result = ObjectService.FindTransactionsByInvoiceNum(_parentController.SearchFilter.InvoiceID,
                                                    _parentController.SearchFilter.SaleOrderID,
                                                    _parentController.SearchFilter.SearchJournalType,
                                                    _parentController.SearchFilter.FromID, _parentController.SearchFilter.ToID,
                                                    _parentController.SearchFilter.FromAmount,
                                                    _parentController.SearchFilter.ToAmount,
                                                    _parentController.SearchFilter.MemoPayee,
                                                    Period13Options.IncludeCurrentYear);
            }
            else
            {
                // With no date mode and no identifier, the result is an empty list rather than
                // null.
                e.Result = new List<IFindTransactionChargesPayments>();
            }
        }
    }
}
