/*
 * Loads the to-do list's notifications by first recording the recurring transactions due for the
 * current user on today's client date. GetDataObjectList validates the scheduled actions. If only
 * warnings come back, it asks through a warnings event whether to continue; if any result fails,
 * it throws. It then records due actions in batches through RecordAnyScheduledActions and keeps
 * the created events that carry an alert. It sends one telemetry record for each event backed by
 * an item, service or time-billing sale, and caches the list so that later loads return it without
 * recording again.
 */
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.FacadeModel;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class NotificationsController : BaseControllerBusinessObject<IPeriodicScheduleService, IEventCreatedFromTemplate, UINotificationItem>
    {
        /// <summary>
        /// Null until the first successful recording pass; once set, GetDataObjectList returns it
        /// without recording again. It holds a deferred filter over the recorded events.
        /// </summary>
        private IEnumerable<IEventCreatedFromTemplate> _notificationList;


        // Needs to stay in sync with ActionTemplateType :( - Because Sequential Action/Template Id
        private readonly IList<int> _actionTypesWhereEventsAreCreated = new List<int> { 13, 15, 17, 11, 5, 7, 9, 1, 3, 19 };

        public NotificationsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IEventCreatedFromTemplate> GetDataObjectList()
        {
            // A read-only context shows no notifications and records nothing.
            if (Context.IsReadOnly)
            {
                return Enumerable.Empty<IEventCreatedFromTemplate>();
            }
            bool proceed = true;
            IList<IValidationResult> result;
            if (!ObjectService.ValidateScheduleActions(DateUtility.TodayForClient.Invoke(), out result, Context.CurrentUser.Id))
            {
                // Warnings only: the warnings-event handler decides through Proceed whether
                // recording goes ahead. A single Fail aborts with a message giving the total
                // result count and the failed count, e.g. 5 results with 2 failures gives 5 and 2.
                if (!result.Any(result1 => result1.Severity == Severity.Fail))
                {
                    var warningArgs = new WarningsConfirmationEventArgs(result);
                    OnDeleteWarningsRaised(warningArgs);
                    proceed = warningArgs.Proceed;
                }
                else
                {
                    proceed = false;
                    throw new InvalidOperationException(string.Format(Languages.RecurringTransactions_TransactionsThatCouldNotBeRecorded, result.Count(), result.Count(result1 => result1.Severity == Severity.Fail)));
                }
            }

            if (proceed)
            {
                // The cache check comes after validation, so validation and its warnings prompt
                // still run on every load, even when the cached list is returned.
                if (_notificationList != null) return _notificationList;

                var totalRecordedCount = 0;
                var totalFailCount = 0;

                try
                {
                    int countOfRecordedInLoop;
                    var scheduledTransactionsFailedAction = RecordAnyScheduledActions(out countOfRecordedInLoop, out totalFailCount);
                    // The reported total counts attempts, not successes: for example, 8 recorded
                    // and 2 failed gives 10 and 2 in the message.
                    totalRecordedCount = countOfRecordedInLoop + totalFailCount;

                    if (totalFailCount != 0)
                    {
                        // Thrown inside the try, so the catch below wraps it again with the same
                        // counts.
                        throw new InvalidOperationException(string.Format(Languages.RecurringTransactions_TransactionsThatCouldNotBeRecorded, totalRecordedCount, totalFailCount));
                    }

                    // Keeps only events with a non-zero Alert. Where is deferred, so the filter
                    // runs again each time the cached list is enumerated.
                    _notificationList = scheduledTransactionsFailedAction.Where(a => a.Alert != 0);
                    TrackRecurringSalesTransactions(_notificationList);
                }
                catch (Exception ex)
                {
                    // Any failure during recording or tracking surfaces as
                    // InvalidOperationException carrying the counts reached so far, with the cause
                    // kept as the inner exception.
                    throw new InvalidOperationException(string.Format(Languages.RecurringTransactions_TransactionsThatCouldNotBeRecorded, totalRecordedCount, totalFailCount), ex);
                }
            }
            else
            {
                return Enumerable.Empty<IEventCreatedFromTemplate>();
            }
            return _notificationList;
        }

        private void TrackRecurringSalesTransactions(IEnumerable<IEventCreatedFromTemplate> createdEvents)
        {
            // The null-conditional operator yields null for a null input, which is handled
            // together with the empty case below.
            var transactionIds = createdEvents?.Select(x => x.EventId).ToList();

            if(transactionIds == null || !transactionIds.Any())
            {
                return;
            }
            // A single service call fetches the sales for all created events; events with no
            // matching sale are skipped below.
            IEnumerable<ISaleEvent> saleEvents = Context.CreateService<ISaleEventService>().GetMultipleItemsById(transactionIds);

            foreach (IEventCreatedFromTemplate createdEvent in createdEvents)
            {
                var createdSale = saleEvents.FirstOrDefault(o => o.Id == createdEvent.EventId);
                
                if (createdSale == null)
                {
                    continue;
                }

                TrackTransaction(
                    action: TrackableMetricValue.TransactionAction.Recorded,
                    salesTemplateType: createdEvent.ActionType,
                    transactionId: createdEvent.EventId,
                    onlinePaymentMethod: createdSale.OnlinePaymentMethod,
                    applySurcharge: createdSale.CanApplySurcharge,
                    applyBPay: createdSale.CanApplyBPay);
            }
        }

        private void TrackTransaction(
            TrackableMetricValue.TransactionAction action,
            ActionTemplateType salesTemplateType,
            int? transactionId,
            int? onlinePaymentMethod,
            bool? applySurcharge,
            bool? applyBPay)
        {
            // Template types other than the three sale kinds give null, and nothing is tracked for
            // them.
            EnterSalesFormType? sales = GetSalesType(salesTemplateType);
            if (sales == null)
            {
                return;
            }
            EnterSalesFormType salesType = sales.Value;

            // Compares the nullable value with 0, so any non-zero method counts as enabled, and so
            // does null.
            bool isOnlinePaymentIsEnabledInInvoice = onlinePaymentMethod != 0;
            OnlinePaymentsRegistrationStatus registrationStatus = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;

            // This tracks if the Online Invoice Payments were ENABLED, and the registration was COMPLETE.
            bool isOnlinePaymentsAndRegistrationEnabled = registrationStatus == OnlinePaymentsRegistrationStatus.Enabled && isOnlinePaymentIsEnabledInInvoice;

            // A null transaction Id is stored as a null value. A null surcharge flag reports True,
            // and a null BPay flag reports False.
            var metricProperties = new Dictionary<string, string>
            {
                { "TransactionType", TransactionType.InvoicePayment.ToString() },
                { "SalesType", salesType.ToString() },
                { "TransactionId", transactionId == null ? null : ((int) transactionId).ToString() },
                { "isOnlinePaymentsEnabledInInvoice", isOnlinePaymentIsEnabledInInvoice.ToString() },
                { "onlinePaymentsRegistrationStatus", registrationStatus.ToString() },
                { "OnlineInvoicePaymentEnabled", isOnlinePaymentsAndRegistrationEnabled.ToString() },
                { "SurchargeEnabled", applySurcharge.GetValueOrDefault(true).ToString()},
                { "BPayEnabled", applyBPay.GetValueOrDefault(false).ToString()}
            };
            // Builds a new tracker for each tracked transaction, using the factory below.
            _telemetryTrackerProvider.Value(this).TrackTransaction(action, metricProperties);
        }


        private EnterSalesFormType? GetSalesType(ActionTemplateType salesTemplateType)
        {
            EnterSalesFormType? sales = null;
            // Only SaleItem, SaleService and SaleTimeBilling map to a sales form; every other type
            // leaves the result null.
            switch (salesTemplateType)
            {
                case ActionTemplateType.SaleItem:
                    sales = EnterSalesFormType.Item;
                    break;
                case ActionTemplateType.SaleService:
                    sales = EnterSalesFormType.Service;
                    break;
                case ActionTemplateType.SaleTimeBilling:
                    sales = EnterSalesFormType.TimeBilling;
                    break;
            }
            return sales;
        }

        protected List<IEventCreatedFromTemplate> RecordAnyScheduledActions(out int totalRecordedCount, out int totalFailCount)
        {
            totalRecordedCount = 0;
            totalFailCount = 0;

            var createdEvents = new List<IEventCreatedFromTemplate>();

            var curDate = DateUtility.TodayForClient.Invoke();
            var userId = Context.CurrentUser.Id;
            // a limit on how many done per call so we don't memout on a huge number, and instead can report back on progress
            var batchCount = ConfigurationHelper.Instance.GetAppSetting("RecurringTransactionsProcessingBatchCount", 50);
            // The batch size per recording call comes from the
            // RecurringTransactionsProcessingBatchCount app setting, default 50. Both the count
            // and the recording call get the same action-type list, so they work on the same set.
            var dueCount = GetDueRecurringTransactionsCount(curDate, userId);
            // Starting one above dueCount makes the first pass run whenever anything is due.
            var lastIterationCount = dueCount + 1;
            // Loops while the due count keeps falling. For example, 120 due with a batch of 50
            // goes 120 → 70 → 20 → 0 and stops, and a pass that leaves the count unchanged also
            // ends the loop.
            while (lastIterationCount > dueCount && dueCount > 0)
            {
                lastIterationCount = dueCount;
                // for each loop collect totals
                var recordedCount = 0;
                var failCount = 0;
                // only call this if there are actions to record, not going to record things if picking up a set of new invoices for a new trial, or when causing the profiles to expire
                // the actionTypes are the sequentialIds of the actions that cause events to be create

                var events = ObjectService.PerformScheduleActions(DateUtility.TodayForClient.Invoke(), ref recordedCount, ref failCount, Context.CurrentUser.Id, batchCount, _actionTypesWhereEventsAreCreated);
                // Gathers the events from every batch into one list, in the order they were
                // recorded.
                createdEvents = createdEvents.Concat(events).ToList();
                totalRecordedCount += recordedCount;
                totalFailCount += failCount;
                // checking count in while condition causes background worker progress to go wrong - so only do it at the end when progress bar doesn't look finished
                dueCount = GetDueRecurringTransactionsCount(curDate, userId);
            }

            return createdEvents;
        }

        private int GetDueRecurringTransactionsCount(DateTime currentDate, int userId)
        {
            // Counts due transactions only among the action types that create events.
            return ObjectService.GetDueRecurringTransactionsCount(currentDate, userId, _actionTypesWhereEventsAreCreated);
        }

        /// <summary>
        /// A static lazy factory shared by all instances. Each call builds a tracker from the
        /// controller's context version and telemetry setting.
        /// </summary>
        private static readonly Lazy<Func<NotificationsController, TelemetryTracker>> _telemetryTrackerProvider = new Lazy<Func<NotificationsController, TelemetryTracker>>(() =>
            a => new TelemetryTracker(a.Context.CloudContext.HuxleyVersion, a.Context.Config.IsTelemetryEnabled));

    }
}
