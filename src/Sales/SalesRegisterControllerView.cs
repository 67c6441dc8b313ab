/*
 * Loads the sales register list for one card and date range on a background worker, narrows it to
 * the chosen register type, and then looks up attachment counts for the rows. SetSearchFilter
 * stores the filter and list type that DoWork later reads. OnBeforeNotificationRaised decides
 * which business object change notifications may lead to a reload and records the one let through,
 * and DoWork consumes that record once through CheckIfRefreshNeeded. DoWork fills the container
 * through the context, filters it by status in ApplyFilterIfRequired and returns the list as its
 * result. For online files, WorkCompleted then starts a second worker that marks rows with
 * attached documents and fires an attachment notification.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    internal sealed class SalesRegisterControllerView
        : SimplePresentationController<IPresentationSalesService, UISaleRegister, ISaleRegisterSummary>
    {
        #region Constructors

        /// <summary>
        /// Hands the base controller the three sale interface types; OnBeforeNotificationRaised
        /// compares each change notification's NotifiedType against these same types.
        /// </summary>
        internal SalesRegisterControllerView(IUIContext context)
            : base(context, new[] { typeof(ISaleEvent), typeof(ISaleOrder), typeof(ISaleQuote) })
        {
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Hides the base Context with the sales register context; the cast throws
        /// InvalidCastException if the controller was built with any other context type.
        /// </summary>
        private new SalesRegisterContext Context
        {
            get
            {
                return (SalesRegisterContext)base.Context;
            }
        }
        #endregion

        #region internal fields

        /// <summary>
        /// Container from the last FillSalesContainer call; ApplyFilterIfRequired reads its
        /// SaleRegisters and narrows them by status.
        /// </summary>
        internal ISalesRegisterContainer _salesRegisterContainer;

        #endregion

        /// <summary>
        /// Set only by SetSearchFilter; while it is null, DoWork returns an empty list instead of
        /// querying.
        /// </summary>
        SaleRegisterFilter _filter;
        SalesRegisterTypes _listType = SalesRegisterTypes.All;
        /// <summary>
        /// List type of the last fetch that passed both cancellation checks; FillSalesContainer
        /// compares it with the current type to spot a switch away from Returns.
        /// </summary>
        SalesRegisterTypes _lastListType = SalesRegisterTypes.All;
        /// <summary>
        /// Set together with _notificationContext by OnBeforeNotificationRaised when a matching
        /// change notification is let through, and cleared by DoWork once CheckIfRefreshNeeded has
        /// read it.
        /// </summary>
        private bool _isNotificationRefresh = false;
        private BusinessObjectChangeNotificationContext _notificationContext;


        /// <summary>
        /// Only stores the filter and list type; nothing reloads until the base controller next
        /// runs DoWork.
        /// </summary>
        public void SetSearchFilter(SaleRegisterFilter filter, SalesRegisterTypes listType)
        {
            _listType = listType;
            _filter = filter;
        }

        protected override void OnBeforeNotificationRaised(INotificationContext context, CancelEventArgs e)
        {
            base.OnBeforeNotificationRaised(context, e);

            // A cancel from the base class stands; none of the list type checks below can undo it.
            if (e.Cancel)
                return;

            // Any notification that is not a business object change is cancelled in the else
            // branch below.
            if (context is BusinessObjectChangeNotificationContext)
            {
                // When the register shows all types, a change notification is neither cancelled
                // nor recorded, so CheckIfRefreshNeeded reaches its final return and a full reload
                // follows.
                if (_listType != SalesRegisterTypes.All)
                {
                    var notificationEventArgs = context as BusinessObjectChangeNotificationContext;
                    // Sale event changes are kept for the invoice and return views; for example,
                    // with the Orders view a sale event is cancelled, while with OpenInvoices it
                    // is recorded for the next DoWork.
                    if (notificationEventArgs.NotifiedType == typeof(ISaleEvent))
                    {
                        if (_listType == SalesRegisterTypes.All ||
                            _listType == SalesRegisterTypes.ClosedInvoices ||
                            _listType == SalesRegisterTypes.Invoices ||
                            _listType == SalesRegisterTypes.OpenInvoices ||
                            _listType == SalesRegisterTypes.Returns)
                        {
                            _isNotificationRefresh = true;
                            _notificationContext = notificationEventArgs;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }

                    // Order changes are kept only for the Orders view; every other filtered view
                    // cancels them.
                    if (notificationEventArgs.NotifiedType == typeof(ISaleOrder))
                    {
                        if (_listType == SalesRegisterTypes.Orders)
                        {
                            _isNotificationRefresh = true;
                            _notificationContext = notificationEventArgs;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }


                    // Quote changes are kept only for the Quotes view; every other filtered view
                    // cancels them.
                    if (notificationEventArgs.NotifiedType == typeof(ISaleQuote))
                    {
                        if (_listType == SalesRegisterTypes.Quotes)
                        {
                            _isNotificationRefresh = true;
                            _notificationContext = notificationEventArgs;
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns false only when a saved or updated sale event, outside the Returns view, has
        /// BusinessEventJournalExist report false for its record id within the filter's dates;
        /// every other case, including no recorded notification, asks for a reload.
        /// </summary>
        private bool CheckIfRefreshNeeded()
        {
            if (_isNotificationRefresh && _notificationContext != null)
            {
                // Starts as Sales and is overwritten when the notified type is an order or a
                // quote; only a Sales value can lead to the journal check below.
                var selectedType = SaleRegisterType.Sales;
                if (_notificationContext.NotifiedType == typeof(ISaleEvent))
                    selectedType = SaleRegisterType.Sales;

                if (_notificationContext.NotifiedType == typeof(ISaleOrder))
                    selectedType = SaleRegisterType.Order;

                if (_notificationContext.NotifiedType == typeof(ISaleQuote))
                    selectedType = SaleRegisterType.Quote;

                if (_notificationContext.ChangeAction == EntityChangeAction.Update ||
                    _notificationContext.ChangeAction == EntityChangeAction.Save)
                {
                    if (selectedType == SaleRegisterType.Sales && _listType != SalesRegisterTypes.Returns)
                    {
                        // ToDate is widened to the end of its day so a journal on the last day of
                        // the range still falls inside it.
                        return this.BusinessEventJournalExist(_notificationContext.RecordId, _filter.FromDate, _filter.ToDate.GetEndOfDay(), null);
                    }
                }
            }

            //Calling return true to fetch all sales again if one of sale is updated
            return true;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // A customer search with no customer chosen has nothing to show, so the result is an
            // empty list without a service call.
            if (_filter == null || (_filter.CustomerObject == null && _filter.SearchBy == CustomerSearchBy.Customer))
            {
                e.Result = new List<ISaleRegisterSummary>();
                return;
            }
            var refreshNeeded = CheckIfRefreshNeeded();
            // The recorded notification is cleared before the cancel and cancellation exits below,
            // so each notification decides at most one refresh.
            _isNotificationRefresh = false;
            _notificationContext = null;
            if (refreshNeeded == false)
            {
                // A false answer means the changed sale event has no journal in the filter's
                // range, so the work is cancelled instead of reloading.
                e.Cancel = true;
                return;
            }

            FillSalesContainer();
            // Checked between the fetch and the filter; a pending cancel resets the context's
            // container and the method returns without setting a result.
            if (OnCancellationRequested())
                return;
            var tempSales = ApplyFilterIfRequired();
            if (OnCancellationRequested()) return;
            // Recorded only after both cancellation checks pass; a cancelled fetch has already
            // reset the container in OnCancellationRequested.
            _lastListType = _listType;
            e.Result = tempSales;
        }

        protected override void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            base.WorkCompleted(e);
            // Attachment indicators are looked up only for online files, on a separate worker
            // started after the base class has handled the result.
            if (Context.IsOnlineFile)
            {
                var worker = new BackgroundWorker();
                worker.DoWork += AttachmentLookupDoWork;
                worker.RunWorkerCompleted += AttachmentLookupCompleted;
                worker.RunWorkerAsync();
            }
        }

        //This method Executes query for fetching attachment counts in batches.
        private Dictionary<string, int> fetchAttachmentsCount(string saleTypeKey, List<string> list)
        {
            // Calls GetAttachmentCounts once per page of ids and merges each page's counts; an
            // empty list makes no call and returns an empty dictionary. For example, if the page
            // size were 200, 450 ids would take three calls of 200, 200 and 50 ids.
            Dictionary<string, int> uidToId = new Dictionary<string, int>();
            int iterator = 0;
            while (iterator < list.Count)
            {
                List<string> batchOfTwohundred = list.Skip(iterator).Take(AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall).ToList();
                IDictionary<string, int> results = Context.GetAttachmentCounts(saleTypeKey, batchOfTwohundred);
                uidToId = uidToId.Union(results).ToDictionary(pair => pair.Key, pair => pair.Value);
                iterator = iterator + AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall;
            }

            return uidToId;
        }

        private void AttachmentLookupDoWork(object sender, DoWorkEventArgs e)
        {

            // Only rows not yet marked as having attachments are sent for lookup.
            var allPairs = from a in DataView.OfType<UISaleRegister>()
                           where a.HasAttachedDocuments == false select new {a.BusinessObject.Uid,a.SaleType };

            var listOfPairs = allPairs.Select(a => new { Uid = a.Uid, SaleType = a.SaleType }).ToList();
            // Nothing to look up, so no service call is made.
            if (listOfPairs.Count == 0) return;

            // Each type has a different prefix for the JournalLine Keys, hence to be distinguished between the types.
            var invoices = listOfPairs.Where(item => item.SaleType == "Invoice").Select(a => a.Uid.ToString()).ToList();
            var quotes = listOfPairs.Where(item => item.SaleType == "Quote").Select(a => a.Uid.ToString()).ToList();
            var orders = listOfPairs.Where(item => item.SaleType == "Order").Select(a => a.Uid.ToString()).ToList();

            // Sale types other than Invoice, Quote and Order are never queried, so their rows keep
            // their current flag.
            var uidpList = fetchAttachmentsCount("InvoiceUID", invoices);
            var qidpList = fetchAttachmentsCount("QuoteUID", quotes);
            var oidList = fetchAttachmentsCount("OrderUID", orders);

            //All three dictionaries combined into one for easy lookup.
            var CombineList = uidpList.Union(qidpList).ToDictionary(pair => pair.Key, pair => pair.Value);
            CombineList = CombineList.Union(oidList).ToDictionary(pair => pair.Key, pair => pair.Value);

            // Rows are matched by their Uid text; a row absent from every result keeps its flag,
            // and a count of zero sets it to false.
            foreach (var sale in DataView.OfType<UISaleRegister>())
            {
                var uId = sale.BusinessObject.Uid.ToString();
                // checking if CombinedList contains the key before updating as of which joournalLine key is present in the combined list isnt known.
                if (CombineList.ContainsKey(uId))
                {
                    sale.HasAttachedDocuments = CombineList[uId] > 0;
                }
            }
        }

        /// <summary>
        /// Do the work only when it needs to be
        /// </summary>
        /// <returns>True if the operation has been cancelled</returns>
        private bool OnCancellationRequested()
        {
            if (Worker.CancellationPending)
            {
                Context.ResetContainer(); // Inore the recent changes as the user has moved to other sales.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Narrows the container's summaries by status for the current list type; Invoices keeps
        /// both open and closed invoices, while All and Returns fall to the default and keep every
        /// summary. A null SaleRegisters collection gives an empty list instead of null.
        /// </summary>
        private IEnumerable<ISaleRegisterSummary> ApplyFilterIfRequired()
        {
            IEnumerable<ISaleRegisterSummary> sales;

            switch (_listType)
            {
                case SalesRegisterTypes.Orders:
                    sales = _salesRegisterContainer.SaleRegisters?
                    .Where(x => x.Status == SaleRegisterStatus.Order)
                    .ToList()
                    ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;

                case SalesRegisterTypes.Quotes:
                    sales = _salesRegisterContainer.SaleRegisters?
                    .Where(x => x.Status == SaleRegisterStatus.Quote)
                    .ToList()
                    ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;

                case SalesRegisterTypes.Invoices:
                    sales = _salesRegisterContainer.SaleRegisters?
                    .Where(x => x.Status == SaleRegisterStatus.ClosedInvoice || x.Status == SaleRegisterStatus.OpenInvoice)
                    .ToList()
                    ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;

                case SalesRegisterTypes.OpenInvoices:
                    sales = _salesRegisterContainer.SaleRegisters?
                    .Where(x => x.Status == SaleRegisterStatus.OpenInvoice)
                    .ToList()
                    ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;

                case SalesRegisterTypes.ClosedInvoices:
                    sales = _salesRegisterContainer.SaleRegisters?
                    .Where(x => x.Status == SaleRegisterStatus.ClosedInvoice)
                    .ToList()
                    ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;
                default:
                    sales = _salesRegisterContainer.SaleRegisters ?? (new List<ISaleRegisterSummary>()).AsEnumerable();
                    break;
            }

            return sales;
        }

        private void FillSalesContainer()
        {
            // Returns are fetched by card alone, without the filter's dates.
            if (_listType == SalesRegisterTypes.Returns)
            {
                _salesRegisterContainer = Context.GetSaleReturnsSummary(_filter.CardId);
            }
            else
            {
                // Coming back from the Returns view resets the context's container before the
                // summary fetch below.
                if (_lastListType == SalesRegisterTypes.Returns)
                {
                    Context.ResetContainer();
                }

                // With no ToDate, the range is left open by using the end of the day of
                // DateTime.MaxValue.
                var endDate = _filter.ToDate.GetEndOfDay() ?? DateUtility.GetEndOfDay(DateTime.MaxValue);
                _salesRegisterContainer = Context.GetAllSaleRegisterSummary(_filter.CardId, _filter.FromDate, endDate);
            }
        }

        /// <summary>
        /// Runs when the attachment worker finishes and raises the attachment notification through
        /// UIContext.
        /// </summary>
        private static void AttachmentLookupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UIContext.FireAttachmentNotification();
        }
    }
}
