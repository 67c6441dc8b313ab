/*
 * Searches transactions for a bill and reports its balance due. The controller works out a balance
 * due from the bill or purchase order identifier in a filter, treating a missing record as zero.
 * The view reads the parent's SearchFilter and picks one of three service calls: by bill date, by
 * bill number with a sale order, or by bill number with a purchase order. It returns an empty list
 * when no identifier is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.FindTransactions
{
    public class FindTransactionsBillController : FindTransactionsBaseController
    {
        protected override void OnAfterInitializedController()
        {
            _presentationController = new FindTransactionsBillControllerView(this);
        }

        public FindTransactionsBillControllerView ViewController
        {
            get { return (FindTransactionsBillControllerView)base.ViewController; }
        }

        /// <summary>
        /// BillID takes precedence over PurchaseOrderID. A null filter, or a filter with neither
        /// identifier, gives zero. For example, BillID 7 with PurchaseOrderID 3 returns purchase
        /// event 7's balance.
        /// </summary>
        public decimal GetBalanceDue(FindTransactionsSearchFilter searchFilter)
        {
            if (searchFilter != null)
            {
                // Read into a local so the lambda captures this value rather than re-reading the
                // filter.
                var purchaseEventId = searchFilter.BillID;
                if (purchaseEventId.HasValue)
                {
                    return GetBalanceDueOrDefault(s => s.GetPurchaseEventBalanceDue(purchaseEventId.Value));
                }

                var purchaseOrderId = searchFilter.PurchaseOrderID;
                if (purchaseOrderId.HasValue)
                {
                    return GetBalanceDueOrDefault(s => s.GetPurchaseOrderBalanceDue(purchaseOrderId.Value));
                }
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Only a HuxleyDataException with code RecordNotFound becomes zero. Other codes, and any
        /// other exception type, propagate to the caller.
        /// </summary>
        private decimal GetBalanceDueOrDefault(Func<IPresentationLookupService, decimal> getBalanceDue)
        {
            try
            {
                return getBalanceDue(PresentationLookupService);
            }
            catch (HuxleyDataException exception)
            {
                if (exception.ExceptionCode == ExceptionCodes.RecordNotFound)
                    return decimal.Zero;
                // A bare rethrow keeps the original stack trace.
                throw;
            }
        }
    }


    public class FindTransactionsBillControllerView : SimplePresentationController<IPresentationService, UIFindTransactionChargesPaymentsSummary, IFindTransactionChargesPayments>
    {
        private readonly FindTransactionsBillController _parentController;

        internal FindTransactionsBillControllerView(FindTransactionsBillController parent)
            : base(parent.Context, new[] { typeof(ICashPaymentEvent), typeof(ICashReceiptEvent), typeof(IGeneralAccountingEvent), typeof(ISaleEvent), typeof(IPurchaseEvent) })
        {
            _parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // The branches are tested in order: Date search type first, then BillID or
            // SaleOrderID, then PurchaseOrderID. Whichever matches first decides the call.
            if (_parentController.SearchFilter.BillSearchType == BillSearchTypes.Date)
            {
                // Missing dates default to the client's today, and the end date is pushed to the
                // end of its day. With no dates set, the search covers today only. The period-13
                // option is fixed to the current year here, not taken from FilterPeriod13Option.
                e.Result = ObjectService.FindTransactionsByBillDate(_parentController.SearchFilter.FromDate.GetValueOrDefault(DateUtility.TodayForClient()),
                    DateUtility.GetEndOfDay(_parentController.SearchFilter.ToDate.GetValueOrDefault(DateUtility.TodayForClient())),
                                                    _parentController.SearchFilter.SearchJournalType,
                                                    _parentController.SearchFilter.FromID, _parentController.SearchFilter.ToID,
                                                    _parentController.SearchFilter.FromAmount,
                                                    _parentController.SearchFilter.ToAmount,
                                                    _parentController.SearchFilter.MemoPayee,
                                                    Period13Options.IncludeCurrentYear);
            }
            else if (_parentController.SearchFilter.BillID != null || _parentController.SearchFilter.SaleOrderID != null)
            {
                // SaleOrderID goes in the second identifier slot; either identifier may be null
                // here.
                e.Result = ObjectService.FindTransactionsByBillNum(_parentController.SearchFilter.BillID,
                                                    _parentController.SearchFilter.SaleOrderID,
                                                    _parentController.SearchFilter.SearchJournalType,
                                                    _parentController.SearchFilter.FromID, _parentController.SearchFilter.ToID,
                                                    _parentController.SearchFilter.FromAmount,
                                                    _parentController.SearchFilter.ToAmount,
                                                    _parentController.SearchFilter.MemoPayee,
                                                    Period13Options.IncludeCurrentYear);
            }
            else if (_parentController.SearchFilter.PurchaseOrderID != null)
            {
                // BillID is always null in this branch, because the previous branch was not taken,
                // so only PurchaseOrderID identifies the search.
                e.Result = ObjectService.FindTransactionsByBillNum(_parentController.SearchFilter.BillID,
                                                                   _parentController.SearchFilter.PurchaseOrderID,
                                                                   _parentController.SearchFilter.SearchJournalType,
                                                                   _parentController.SearchFilter.FromID,
                                                                   _parentController.SearchFilter.ToID,
                                                                   _parentController.SearchFilter.FromAmount,
                                                                   _parentController.SearchFilter.ToAmount,
                                                                   _parentController.SearchFilter.MemoPayee,
                                                                   Period13Options.IncludeCurrentYear);
            }
            else
            {
                // When no identifier is set, the result is an empty list, not null.
                e.Result = new List<IFindTransactionChargesPayments>();
            }
        }
    }
}
