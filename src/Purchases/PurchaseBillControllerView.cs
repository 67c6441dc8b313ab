/*
 * Loads the purchase register for a supplier and date range on a background worker, narrows it to
 * one list type (open bills, paid bills, refunds, orders or quotes), and decides which
 * business-object change notifications should reload it. SetSearchFilter must be called first,
 * since without a filter DoWork yields an empty list. OnBeforeNotificationRaised cancels
 * notifications that do not match the current list type and stores the change context of matching
 * ones. CheckIfRefreshNeeded later reads that context on the worker and can skip the reload for an
 * updated or deleted bill. After each load of an online file, a second worker looks up attachment
 * counts for the shown rows in pages.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.Utilities;
using System.Dynamic;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    internal class PurchaseBillControllerView :
        SimplePresentationController
        <
            IPresentationPurchasesService,
            UIPurchaseRegister,
            IPurchaseRegisterSummary
        >
    {
        #region private fields

        /// <summary>
        /// Supplier, search mode and date range of the current load; while it is null, DoWork
        /// returns an empty list.
        /// </summary>
        private PurchaseRegisterFilter _filter;
        /// <summary>
        /// Selects the subset ApplyFilterIfRequired returns and which notified types
        /// OnBeforeNotificationRaised lets through.
        /// </summary>
        private PurchaseRegisterTypes _listType;

        private bool _isNotificationRefresh;
        /// <summary>
        /// Set together with _isNotificationRefresh; CheckIfRefreshNeeded clears only the flag, so
        /// this context stays but is ignored until the flag is set again.
        /// </summary>
        private BusinessObjectChangeNotificationContext _notificationContext;

        #endregion

        #region ctr

        /// <summary>
        /// Passes the four entity types whose change notifications this view receives;
        /// OnBeforeNotificationRaised has branches for only the first three, so an
        /// IReceiveRefundEvent notification there leaves e.Cancel unchanged and marks no
        /// notification refresh.
        /// </summary>
        internal PurchaseBillControllerView(IUIContext context)
            : base
                (
                    context,
                    typeof(IPurchaseEvent),
                    typeof(IPurchaseOrder),
                    typeof(IPurchaseQuote),
                    typeof(IReceiveRefundEvent)
                )
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Replaced on every DoWork run that gets past the filter and refresh checks, then read by
        /// ApplyFilterIfRequired.
        /// </summary>
        public IPurchaseRegisterContainer PurchaseRegisterContainer { get; private set; }

        #endregion

        #region private properties
        private PurchaseRegisterContext Context
        {
            // The cast throws InvalidCastException if the base context is of any other type.
            get { return (PurchaseRegisterContext)base.Context; }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Only stores the values; nothing reloads here, so they take effect on the next DoWork
        /// run.
        /// </summary>
        public void SetSearchFilter(PurchaseRegisterFilter filter, PurchaseRegisterTypes listType)
        {
            _listType = listType;
            _filter = filter;
        }

        #endregion

        #region overridden methods

        protected override void OnBeforeNotificationRaised(INotificationContext context, CancelEventArgs e)
        {
            base.OnBeforeNotificationRaised(context, e);

            // do nothing if the notification has been canceled
            if (e.Cancel)
            {
                return;
            }

            // Only business-object change contexts are considered; every other notification kind
            // is canceled in the else branch.
            var businessObjectChangeNotificationContext = context as BusinessObjectChangeNotificationContext;
            if (businessObjectChangeNotificationContext != null)
            {
                // &219094: 1.6 double up in GCurrent register after entering & closing a new invoice
                if (_listType == PurchaseRegisterTypes.None)
                {
                    // With no list type chosen the notification goes ahead uncanceled but no
                    // notification refresh is marked, so the next DoWork reloads without the
                    // journal check.
                    return; 
                }

                // Example: a bill change while Orders is shown is canceled here; the same change
                // while BillsPaid is shown marks a notification refresh.
                if (businessObjectChangeNotificationContext.NotifiedType == typeof(IPurchaseEvent))
                {
                    // only handle Bills, Amounts Owed Events, and Refunds, in other wards, only refresh view for bill
                    // refresh is Needed if record is deleted
                    if (_listType == PurchaseRegisterTypes.Bills || _listType == PurchaseRegisterTypes.BillsPaid || _listType == PurchaseRegisterTypes.Refunds)
                    {
                        // This flag and context are read by CheckIfRefreshNeeded on the worker.
                        // The flag is cleared there once read, so a later manual refresh is not
                        // treated as this notification.
                        _isNotificationRefresh = true;
                        _notificationContext = businessObjectChangeNotificationContext;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }

                // The three type checks are separate ifs, so a notified type that matches none of
                // them leaves e.Cancel as it was.
                if (businessObjectChangeNotificationContext.NotifiedType == typeof(IPurchaseOrder))
                {
                    // only refresh view for order
                    if (_listType == PurchaseRegisterTypes.Orders)
                    {
                        _isNotificationRefresh = true;
                        _notificationContext = businessObjectChangeNotificationContext;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }

                if (businessObjectChangeNotificationContext.NotifiedType == typeof(IPurchaseQuote))
                {
                    // only refresh view for quote
                    if (_listType == PurchaseRegisterTypes.Quotes)
                    {
                        _isNotificationRefresh = true;
                        _notificationContext = businessObjectChangeNotificationContext;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            else
            {   //Not a CRUD notification, cancel it
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns false only for an update or delete of a bill, outside the Refunds list, when
        /// BusinessEventJournalExist reports false for that record between FromDate and ToDate;
        /// every other case returns true. A false result makes DoWork cancel the run.
        /// </summary>
        private bool CheckIfRefreshNeeded()
        {
            // A load with no pending notification, such as a manual refresh, always goes ahead.
            if (!_isNotificationRefresh || _notificationContext == null)
            {
                return true;
            }

            _isNotificationRefresh = false;

            // check if the notified type has changed and which list we are in
            var notificationListType = PurchaseRegisterType.Bill;
            // Starts as Bill; each of these ifs overrides it for its own notified type.
            if (_notificationContext.NotifiedType == typeof(IPurchaseEvent)) notificationListType = PurchaseRegisterType.Bill;
            if (_notificationContext.NotifiedType == typeof(IPurchaseOrder)) notificationListType = PurchaseRegisterType.Order;
            if (_notificationContext.NotifiedType == typeof(IPurchaseQuote)) notificationListType = PurchaseRegisterType.Quote;

            // Only perform the below check to see if it needs to refresh if the op type is updating or delete.  For new the record will be in view
            // &214873 - When we save a bill via the wizard a javascript error will occur as the event isnt can found.  Causing the bill not to apear in the list unless you refresh
            if (_notificationContext.ChangeAction != EntityChangeAction.Update && _notificationContext.ChangeAction != EntityChangeAction.Delete)
            {
                // Any action other than Update or Delete, such as a new record, skips the journal
                // check.
                return true; //the record will be in view
            }

            if (notificationListType != PurchaseRegisterType.Bill)
                return true;

            if (_listType == PurchaseRegisterTypes.Refunds)
                return true;

            // _filter cannot be null here because DoWork returns before calling this method when
            // it is.
            return this.BusinessEventJournalExist(_notificationContext.RecordId, _filter.FromDate, _filter.ToDate.GetEndOfDay(), null);
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            // && binds before ||, so this reads as: no filter, or a supplier search with no
            // supplier chosen; both give an empty list without querying.
            if (_filter == null || _filter.SupplierObject == null && _filter.SearchBy == SupplierSearchBy.Supplier)
            {
                e.Result = new List<IPurchaseRegisterSummary>();
                return;
            }

            // A false result cancels the run without fetching, so the list keeps its current rows.
            if (!CheckIfRefreshNeeded())
            {
                e.Cancel = true;
                return;
            }

            PurchaseRegisterContainer = Context.GetAllPurchaseRegisterSummary(_filter.SupplierId, _filter.FromDate, _filter.ToDate.GetEndOfDay());

            // When cancellation is pending the container has already been reset and e.Result is
            // left unset.
            if (OnCancellationRequested())
            {
                return;
            }

            // The Where branches return deferred LINQ queries, so their filtering runs when
            // e.Result is enumerated, not inside ApplyFilterIfRequired.
            var filteredResult = ApplyFilterIfRequired();

            if (OnCancellationRequested())
            {
                return;
            }

            e.Result = filteredResult;
        }

        protected override void WorkCompleted(RunWorkerCompletedEventArgs e)
        {
            base.WorkCompleted(e);

            // The lookup runs on its own BackgroundWorker that is started and not awaited, so
            // WorkCompleted returns before the attachment counts arrive.
            if (Context.IsOnlineFile)
            {
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += this.AttachmentLookupDoWork;
                backgroundWorker.RunWorkerCompleted += AttachmentLookupCompleted;
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void AttachmentLookupDoWork(object sender, DoWorkEventArgs e)
        {
            // Only rows not yet flagged are requested, so a row already showing attachments is
            // never queried again or cleared.
            List<string> records = DataView.OfType<UIPurchaseRegister>().Where(a => !a.HasAttachedDocuments ).Select(a => a.BusinessObject.Uid.ToString()).ToList(); //Get all records that do not have attachment

            if (records.Count == 0) return; //There is nothing to refresh.

            var attachedIndicatorLookUp = new Dictionary<string, int>();

            // Example: 250 ids with a page size of 100 give three requests, for ids 0-99, 100-199
            // and 200-249.
            for (int i = 0; i < records.Count; i += AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall)
            {
                //page request
                var currentPage = records.Skip(i).Take(AttachmentContext.PageSizeOfHasAttachmentIndicatorRequestCall).ToList();
                // Each page's counts are merged into one lookup keyed by the UID string.
                IDictionary<string /*Id*/, int /*Count */> pageResult = Context.GetAttachmentCounts(currentPage);

                //collate the result
                attachedIndicatorLookUp = attachedIndicatorLookUp.Union(pageResult).ToDictionary(pair => pair.Key, pair => pair.Value);
            }

            // loop through each row worker result to have the Has Attachment Indicator
            foreach (var item in DataView.OfType<UIPurchaseRegister>())
            {
                string id = item.BusinessObject.Uid.ToString();

                // Rows whose id is missing from the service result keep their current flag.
                if (!attachedIndicatorLookUp.ContainsKey(id)) continue;

                // A count of zero sets the flag false; any positive count sets it true.
                item.HasAttachedDocuments = attachedIndicatorLookUp[id] > 0;
            }
        }

        private static void AttachmentLookupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e is not inspected, so this is raised whether the lookup updated rows, returned
            // early with none to check, or failed.
            UIContext.FireAttachmentNotification();
        }

        /// <summary>
        /// Filters out the format of purchase list for each type
        /// </summary>
        /// <returns>The filtered list</returns>
        private IEnumerable<IPurchaseRegisterSummary> ApplyFilterIfRequired()
        {
            // Refunds is exempt because its rows come from PurchaseReturnsSummary rather than
            // PurchaseRegisters; a null container for Refunds still ends in an empty list through
            // the null-conditional below.
            if ((PurchaseRegisterContainer?.PurchaseRegisters == null || !PurchaseRegisterContainer.PurchaseRegisters.Any()) && _listType != PurchaseRegisterTypes.Refunds)
            {
                return new List<IPurchaseRegisterSummary>(0);
            }

            switch (_listType)
            {
                case PurchaseRegisterTypes.Orders:
                    return PurchaseRegisterContainer.PurchaseRegisters.Where(i => i.PurchaseType == PurchaseRegisterType.Order);
                case PurchaseRegisterTypes.Quotes:
                    return PurchaseRegisterContainer.PurchaseRegisters.Where(i => i.PurchaseType == PurchaseRegisterType.Quote);
                case PurchaseRegisterTypes.Bills:
                    return PurchaseRegisterContainer.PurchaseRegisters.Where(i => i.PurchaseType == PurchaseRegisterType.Bill && i.Status == PurchaseRegisterStatus.Open);
                case PurchaseRegisterTypes.BillsPaid:
                    return PurchaseRegisterContainer.PurchaseRegisters.Where(i => i.PurchaseType == PurchaseRegisterType.Bill && i.Status == PurchaseRegisterStatus.Closed);
                case PurchaseRegisterTypes.Refunds:
                    return PurchaseRegisterContainer?.PurchaseReturnsSummary ?? new List<IPurchaseRegisterSummary>(0);
                default:
                    // None and any other unlisted list type get every register unfiltered.
                    return PurchaseRegisterContainer.PurchaseRegisters;
            }
        }

        private bool OnCancellationRequested()
        {
            if (!Worker.CancellationPending)
            {
                return false;
            }

            // The context container is reset before returning true, so each run that stops on
            // cancellation leaves it reset.
            Context.ResetContainer();

            return true;
        }

        #endregion
    }
}
