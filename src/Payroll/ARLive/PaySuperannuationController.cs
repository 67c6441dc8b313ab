/*
 * Drives a pay-superannuation event screen: it loads or creates the event, builds a checkable grid
 * of superannuation lines from employee-payment summaries, and keeps the total and the processing
 * flags in step with the selection. GetNewItem and OnAfterDataRecordLoaded copy the container's
 * summaries into a private list, and PaySuperannuationEventLines lazily turns those into grid
 * rows, filtering by the dated range for new events. When saving, SetContainerWithObjectsToProcess
 * copies the checked state into the business object, validates it and obtains an authentication
 * token. Other members reverse a saved event, step a batch payment through authorisation, and map
 * server validation errors back onto grid row indexes.
 */
using BrightSword.SwissKnife;
using VALNEVIK.ARLive.BusinessLayer.Implementation.Services;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.ModelProperties;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.FindTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ARLive
{
    /// <summary>
    /// The controller for managing a pay super event. 
    /// </summary>
    public class PaySuperannuationController : 
        BaseControllerBusinessObject<IValidationService, IPaySuperannuationEvent, UIPaySuperannuationEvent>, IAuthorisationProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaySuperannuationController"/> class.
        /// </summary>
        public PaySuperannuationController()
            : this(new MessageBoxAlert(), UIContext.EventPublisher)
        {
        }

        /// <summary>
        /// Every message box shown by the controller goes through this alert, which lets the
        /// internal constructor substitute it.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IEventPublisher _eventPublisher;
        /// <summary>
        /// Next event number taken from the container in GetNewItem or GetDataObject; EventIdRead
        /// shows it while the record has no real EventId of its own.
        /// </summary>
        private string _nextEventId;
        /// <summary>
        /// Backing list for the grid, always a BindingList once built. Setting it to null makes the
        /// next read of PaySuperannuationEventLines rebuild it from _paySuperannuationSummaryList.
        /// </summary>
        private IList<UIPaySuperannuationEventLine> _paySuperannuationEventLines;
        private IAuthenticationLauncher _authenticationLauncher;
        /// <summary>
        /// Snapshot of the container's summaries that the grid rows are built from; it is refilled
        /// on each new item and each load.
        /// </summary>
        private readonly List<IPaySuperSummaryProjection> _paySuperannuationSummaryList = new List<IPaySuperSummaryProjection>();
        /// <summary>
        /// Holds the summaries that passed the date filter in the latest
        /// BuildPaySuperannuationEventLines call.
        /// </summary>
        private readonly List<IPaySuperSummaryProjection> _paySuperInputForValidation = new List<IPaySuperSummaryProjection>();
        /// <summary>
        /// Callback stored by GetSuperServiceBatchValidationError. The background worker methods
        /// use it to report validation failures.
        /// </summary>
        private Func<Exception, bool> mSuperExceptionHandler;
        /// <summary>
        /// EmployeePaymentEventLineId values whose rows start out checked when the grid is rebuilt
        /// in New mode.
        /// </summary>
        private List<int> _checkedLineIds = new List<int>();
        private ILaunchMSuperUtility _launchMSuperUtility;
        /// <summary>
        /// The parameterless constructor delegates here with a real MessageBoxAlert and the
        /// context's event publisher; callers that pass their own alert and publisher use this one.
        /// </summary>
        internal PaySuperannuationController(IMessageBoxAlert messageBoxAlert, IEventPublisher eventPublisher)
        {
            _messageBoxAlert = messageBoxAlert;
            _eventPublisher = eventPublisher;
        }
        #region Overrides of BaseController

        /// <summary>
        /// Prepares a blank event and refreshes the summary snapshot so the grid can offer every
        /// unpaid summary. The container is fetched once, and both the next event id and the
        /// summaries come from it.
        /// </summary>
        public override IPaySuperannuationEvent GetNewItem()
        {
            var container = Context.GetNewContainerObject();
            _nextEventId = container.NextEventId;
            // The list is cleared before refilling, so summaries from a previously shown event
            // never leak into a new one; a null list from the container leaves it empty.
            _paySuperannuationSummaryList.Clear();

            if (container.PaySuperannuationSummaryList != null)
                _paySuperannuationSummaryList.AddRange(container.PaySuperannuationSummaryList);

            // The dynamic cast sets IsNew on the generated instance. The remaining flags read it
            // later, for example IsSuperEventFinanciallyEditable.
            IPaySuperannuationEvent newEvent = ARLiveDynamicType<IPaySuperannuationEvent>.NewInstance();
            ((dynamic)newEvent).IsNew = true;

            return newEvent;
        }

        /// <summary>
        /// Loads the saved event for EntInfo.Id and records the container's next event id. Without
        /// an id there is nothing to load, so it returns null.
        /// </summary>
        public override IPaySuperannuationEvent GetDataObject()
        {
            if (EntInfo.Id == null)
                return null;

            var container = Context.GetContainerObject((int)EntInfo.Id);
            _nextEventId = container.NextEventId;

            return container.PaySuperannuationEvent;
        }

        #endregion

        /// <summary>
        /// The base context cast to the pay-super context; every Context call in this class goes
        /// through this property.
        /// </summary>
        public IPaySuperannuationContext Context
        {
            get
            {
                return base.Context as IPaySuperannuationContext;
            }
        }

        public void LaunchJournal()
        {
            var entInfo = new EntityInfo(null, null, JournalTransactions.PaySuperannuation);
            Context.Presenter.ShowUIView(UIViewType.TransactionJournal, entInfo);
        }

        public void LaunchManagePayments()
        {
            Context.Presenter.ShowUIView(UIViewType.ManagePayments, EntityInfo.Empty);
        }

        public void LaunchFindTransactions()
        {
            // DataRecord.Account must be set here, because its Id seeds the search filter for the
            // find-transactions view.
            var findTransactionsSearchFilter = new FindTransactionsSearchFilter { AccountID = DataRecord.Account.Id };
            var entInfo = new EntityInfo(null, null, findTransactionsSearchFilter, FindTransactionsType.PaySuper);
            Context.Presenter.ShowUIView(UIViewType.FindTransactions, entInfo);
        }

        /// <summary>
        /// Opens the employee payment in edit mode and passes the refresh callback through, so the
        /// caller can be notified when that view finishes.
        /// </summary>
        public void LaunchPayEmployee(int employeePaymentEventId, BeginNotificationRefreshMethod refreshMethod)
        {
            var entityInfo = new EntityInfo(typeof (UIEmployeePaymentEventSummary), employeePaymentEventId, EditMode.Edit);
            Context.Presenter.ShowUIView(UIViewType.PayEmployees, entityInfo, refreshMethod);
        }

        public bool CanLaunchSuper()
        {
            return LaunchMSuperUtility.CheckandLaunchSuper();
        }

        /// <summary>
        /// The stored values below are read back as defaults when a new record is created (see
        /// OnAfterDataRecordCreated and GetDefaultAccount). They are written after a successful
        /// save of a new event.
        /// </summary>
        private int? LastUsedAccountId
        {
            get { return SessionStore.GetInt(StoreKeys.PaySuperLastUsedAccountId); }
            set { SessionStore.SetInt(StoreKeys.PaySuperLastUsedAccountId, value); }
        }

        private DateTime? LastUsedDateOccurred
        {
            get { return SessionStore.GetDateTime(StoreKeys.PaySuperLastUsedDateOccurred); }
            set { SessionStore.SetDateTime(StoreKeys.PaySuperLastUsedDateOccurred, value); }
        }

        internal DateTime? LastUsedDatedFrom
        {
            get { return SessionStore.GetDateTime(StoreKeys.PaySuperLastUsedDatedFrom); }
            set { SessionStore.SetDateTime(StoreKeys.PaySuperLastUsedDatedFrom, value); }
        }

        internal DateTime? LastUsedDatedTo
        {
            get { return SessionStore.GetDateTime(StoreKeys.PaySuperLastUsedDatedTo); }
            set { SessionStore.SetDateTime(StoreKeys.PaySuperLastUsedDatedTo, value); }
        }

        /// <summary>
        /// Checked-line ids kept from UpdateSessionFilters, so a later new event can pre-check the
        /// same summaries.
        /// </summary>
        internal List<int> LastSelectedPaySuperSummaryIds
        {
            get { return SessionStore.Get<List<int>>(StoreKeys.PaySuperLastSelectedSummaryIds); }
            set { SessionStore.SetObject(StoreKeys.PaySuperLastSelectedSummaryIds, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is record delete available.
        /// </summary>
        /// <value><c>true</c> if this instance is record delete available; otherwise, <c>false</c>.</value>
        public bool IsDeleteAvailable
        {
            // Deletion needs an existing event in edit mode that is not being reversed and that
            // company preferences and the event's own flag still allow to change.
            get { return EntInfo.Mode == EditMode.Edit && !InReversalMode && !TransactionsCantBeChanged; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is reverse available available.
        /// </summary>
        /// <value><c>true</c> if this instance is reverse available; otherwise, <c>false</c>.</value>
        public bool IsReverseAvailable
        {
            // Reversal is offered once per saved event: not while a reversal is already in
            // progress, and never on an event that is itself a reversal.
            get { return EntInfo.Mode == EditMode.Edit && !InReversalMode && !IsReversalTransaction; }
        }

        /// <summary>
        /// Gets a value indicating whether the current pay super event is a reversal.
        /// </summary>
        /// <value><c>true</c> if this instance is reversal; otherwise, <c>false</c>.</value>
        public bool IsReversalTransaction
        {
            get
            {
                // Reads the container on each access rather than DataRecord, so it reflects the
                // event as stored in the context.
                IPaySuperannuationEvent superannuationEvent = Context.GetContainerObject().PaySuperannuationEvent;

                return superannuationEvent != null && superannuationEvent.IsReversal;
            }
        }

        public bool InReversalMode { get; set; }

        private bool TransactionsCantBeChanged
        {
            // A null CompanyPreferences counts as changeable. Otherwise either the company-wide
            // switch being off or the event not being financially editable blocks changes.
            get { return CompanyPreferences != null && (!CompanyPreferences.ChangeableTransactions || !IsSuperEventFinanciallyEditable()); }
        }

        private bool IsSuperEventFinanciallyEditable()
        {
            var superannuationEvent = Context.GetContainerObject().PaySuperannuationEvent;
            // A missing or new event is reported as not editable. With preferences present, that
            // makes TransactionsCantBeChanged true for such events.
            if (superannuationEvent == null || superannuationEvent.IsNew)
            {
                return false;
            }
            return Context.GetContainerObject().PaySuperannuationEvent.IsFinanciallyEditable;
        }

        /// <summary>
        /// Gets to event id that the bound date record should use for display.
        /// </summary>
        /// <remarks>
        /// This property is "used" & defined on the view via UIPropertyBindings property.
        /// </remarks>
        /// <value>The event id read.</value>
        public string EventIdRead
        {
            get
            {
                // The auto-increment placeholder text counts the same as no id, so for example a
                // new event showing that placeholder displays _nextEventId instead.
                if (DataRecord.EventId != null && DataRecord.EventId != Languages.Enum_Transactions_AutoIncrement)
                {
                    return DataRecord.EventId;
                }
                return _nextEventId;
            }
        }

        /// <summary>
        /// Flags if the <see cref="UIPaySuperannuationEvent.DatedFrom" /> or <see cref="UIPaySuperannuationEvent.DatedTo" /> dates
        /// have been changed.
        /// </summary>
        public bool DateChanged { get; set; }

        /// <summary>
        /// Checks whether the associated options for processing payments migrated.
        /// </summary>
        public bool IsPaySuperEventMigrated
        {
            // True only for saved events that have no batch payment, or whose batch payment has no
            // id. Such events skip authentication on save, show an empty status string and cannot
            // be processed unless being reversed.
            get { return !DataRecord.IsNew && (Context.BatchPayment == null || Context.BatchPayment.BatchPaymentId == null); }
        }

        /// <summary>
        /// Handles property changes of the UI model.
        /// </summary>
        /// <param name="e">UIPropertyChangedEventArgs</param>
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);

            // Only the two date fields trigger a rebuild, and UpdatePaySuperannuationSummaries
            // still does nothing unless DateChanged was set beforehand.
            if (e.PropertyName == ObjectDescriber.GetName(() => DataRecord.DatedFrom) || e.PropertyName == ObjectDescriber.GetName(() => DataRecord.DatedTo))
                UpdatePaySuperannuationSummaries();
        }
        /// <summary>
        /// Holds IsPaySuperEventMigrated as it was before ReverseTransaction changed the event.
        /// </summary>
        private bool OriginalOfReversalWasMigrated { get; set; }
        /// <summary>
        /// Reverses the transaction by creating a counter transaction object
        /// </summary>
        public void ReverseTransaction()
        {
            // The same checks as the reverse button, so calling this directly on an unsuitable
            // event is a no-op.
            if (!IsReverseAvailable)
                return;

            var decision = _messageBoxAlert.Show(MessageBoxAlertType.Question, Languages.PaySuper_ReverseTransaction_Message,
                                                Languages.PaySuper_ReverseTransaction_Title, MessageBoxAlertButtons.OKCancel);
            if (decision != DialogResult.OK)
                return;

            // Captured before the changes below, which turn the loaded event into a new one.
            OriginalOfReversalWasMigrated = IsPaySuperEventMigrated;
            var container = Context.GetContainerObject();
            dynamic transactionReversal = container.PaySuperannuationEvent;

            transactionReversal.IsNew = true;
            transactionReversal.IsReversal = true;
            transactionReversal.ReversalBusinessEventId = transactionReversal.Id;
            transactionReversal.ReversedPaySuperannuationEventId = transactionReversal.Id;
            // The memo is built from the original EventId and date, so this must run before
            // EventId is cleared on the next statement.
            transactionReversal.Memo = string.Format(Languages.Transaction_ReversalMemoText, transactionReversal.EventId,
                                                     LocalisationUtils.GetFormattedDateShort(
                                                         transactionReversal.DateOccurred,
                                                         ((IUIContext)Context).Culture));

            transactionReversal.EventId = null;

            // Each summary is flagged as a reversal and its amount negated, for example 250.00
            // becomes -250.00, so the rebuilt lines carry opposite-signed amounts.
            foreach (var summary in container.PaySuperannuationSummaryList)
            {
                summary.IsReversal = true;
                summary.Amount = -summary.Amount;
            }

            // Dropping the cached rows forces the grid to rebuild from the summaries on next
            // access.
            _paySuperannuationEventLines = null;

            InReversalMode = true;
        }

        #region Overrides of BaseController<IPaySuperannuationEvent>

        /// <summary>
        /// Called on after the data record is loaded.
        /// </summary>
        /// <param name="dataRecord">The data record.</param>
        protected override void OnAfterDataRecordLoaded(UIPaySuperannuationEvent dataRecord)
        {
            // After the base load, the summary snapshot is refreshed from the container. A null
            // container leaves the previous snapshot in place.
            base.OnAfterDataRecordLoaded(dataRecord);

            var container = Context.GetContainerObject();
            if (container != null)
            {
                _paySuperannuationSummaryList.Clear();
                if (container.PaySuperannuationSummaryList != null)
                    _paySuperannuationSummaryList.AddRange(container.PaySuperannuationSummaryList);
            }
        }


        /// <summary>
        /// Called on after the data record is created.
        /// </summary>
        /// <param name="dataRecord">The data record.</param>
        protected override void OnAfterDataRecordCreated(UIPaySuperannuationEvent dataRecord)
        {
            // The defaults are assigned while SuppressUIPropertyChanged is true, and the flag is
            // set back to false once they are all in place.
            dataRecord.SuppressUIPropertyChanged = true;

            dataRecord.Account = GetDefaultAccount();
            dataRecord.EventId = null;
            dataRecord.Memo = Languages.PaySuperannuationEvent_MemoDefault;
            // DateOccurred is set first because the DatedFrom fallback two lines down is derived
            // from it.
            dataRecord.DateOccurred = LastUsedDateOccurred ?? DateUtility.TodayForClient();
            dataRecord.DatedTo = LastUsedDatedTo ?? DateUtility.OneWeekFromTodayForClient();
            dataRecord.DatedFrom = LastUsedDatedFrom ?? DateUtility.GetFirstDayOfThisMonth(dataRecord.DateOccurred);

            if (LastSelectedPaySuperSummaryIds != null)
            {
                // Session-stored selections become the initial checked set for the first grid
                // build of this new record.
                _checkedLineIds = LastSelectedPaySuperSummaryIds;
            }

            dataRecord.SuppressUIPropertyChanged = false;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Clearing the cached rows after the base reset makes the grid rebuild lazily against
            // the reset data.
            base.OnResetData(repopulateOnly);
            _paySuperannuationEventLines = null;
        }

        #endregion

        /// <summary>
        /// Gets the default account.
        /// </summary>
        /// <returns></returns>
        private UIAccount GetDefaultAccount()
        {
            // The last-used account wins when it can still be found. Otherwise the lookup
            // controller picks a default among active banking accounts, and the controller is
            // disposed when the using block ends.
            UIAccount account = null;

            using (AccountLookupController controller = ConstructController<AccountLookupController>())
            {
                if (LastUsedAccountId != null)
                {
                    account = this.GetAccountByID(LastUsedAccountId);
                }
                if (account == null)
                {
                    account = controller.GetDefaultAccount(a => !a.IsInactiveAccount && a.IsBankingAccount);
                }
            }

            return account;
        }

        /// <summary>
        /// Generate all pay super summaries in this range.
        /// </summary>
        public void UpdatePaySuperannuationSummaries()
        {
            // Do nothing if this dates were not changed
            if (!DateChanged)
                return;

            // The flag is cleared before rebuilding, so one date edit causes exactly one rebuild.
            DateChanged = false;

            // Checked rows are remembered by EmployeePaymentEventLineId before the rebuild
            // recreates every row, so selections that remain inside the new date range stay
            // checked.
            _checkedLineIds = PaySuperannuationEventLines.Where(c => c.Checked).Select(c => c.EmployeePaymentEventLineId).ToList();
            BuildPaySuperannuationEventLines();

        }

        /// <summary>
        /// Pay superannuation lines grid.
        /// </summary>
        /// <value>
        /// The pay superannuation lines.
        /// </value>
        public IList<UIPaySuperannuationEventLine> PaySuperannuationEventLines
        {
            get
            {
                // The first read builds the rows; later reads return the cached list until it is
                // set to null by a reversal, a reset or the setter.
                if (_paySuperannuationEventLines == null)
                {
                    BuildPaySuperannuationEventLines();
                }
                return _paySuperannuationEventLines;
            }
            set { _paySuperannuationEventLines = value; }
        }

        /// <summary>
        /// Rebuilds the grid rows from _paySuperannuationSummaryList, reusing the existing list
        /// object so bindings to it stay attached. The cast below requires the list to be a
        /// BindingList, which holds whenever this method created it.
        /// </summary>
        private void BuildPaySuperannuationEventLines()
        {
            if (_paySuperannuationEventLines == null)
                _paySuperannuationEventLines = new BindingList<UIPaySuperannuationEventLine>();
            else
                _paySuperannuationEventLines.Clear();

            // Can't use AddRange on a bindinglist or we take over ownership of the collection.
            var bindingList = (BindingList<UIPaySuperannuationEventLine>)_paySuperannuationEventLines;
            // List-changed events are switched off while rows are added one by one, then raised
            // once through ResetBindings at the end.
            bindingList.RaiseListChangedEvents = false;
            WorkStarting();

            // Only the date parts are compared, so a summary dated DatedTo at 15:30 is still
            // included.
            var dateFrom = DataRecord.DatedFrom.Date;
            var dateTo = DataRecord.DatedTo.Date;

            // New events show only summaries inside the dated range. Existing events show every
            // summary the container returned, because those already belong to the event.
            Func<IPaySuperSummaryProjection, bool> datesFilterFunc = EntInfo.Mode == EditMode.New
                ? e => e.DateOccurred.Date >= dateFrom && e.DateOccurred.Date <= dateTo
                : (Func<IPaySuperSummaryProjection, bool>)(projection => true);

            var dbQueryResult =
                _paySuperannuationSummaryList
                .Where(datesFilterFunc)
                .ToList();

            _paySuperInputForValidation.Clear();
            _paySuperInputForValidation.AddRange(dbQueryResult);

            foreach (IPaySuperSummaryProjection summaryProjection in dbQueryResult)
            {
                // Each row wraps a freshly created business line and adds display-only fields from
                // the summary.
                var eventLine = new UIPaySuperannuationEventLine(CreateSuperEventLineFromSummary(summaryProjection))
                                    {
                                        DateOccurred = summaryProjection.DateOccurred,
                                        SuperannuationFundName = summaryProjection.SuperannuationFundName,
                                        CardId = summaryProjection.CardId
                                    };

                IPayrollCategoriesLookup lookup;
                // The category name is left unset when the payroll category cannot be looked up.
                if (Context.TryGetLookupObjectWithRefresh(summaryProjection.PayrollCategoryId, out lookup))
                {
                    eventLine.PayrollCategoryName = lookup.Description;
                }

                // In edit mode every row is checked. In new mode a row is checked only if its
                // EmployeePaymentEventLineId was remembered, for example from the ids 12 and 40.
                eventLine.Checked = _checkedLineIds.Contains(eventLine.EmployeePaymentEventLineId) || EntInfo.Mode == EditMode.Edit;

                SetupUIModel(eventLine);
                // Goes through the property, which returns the list being filled because it is no
                // longer null at this point.
                PaySuperannuationEventLines.Add(eventLine);
            }
            // Notifications are restored before the single reset, so bound views refresh once with
            // the full set.
            bindingList.RaiseListChangedEvents = true;
            bindingList.ResetBindings();

            // Announcing the property lets TotalAmount and IsProcessingEnabled, which depend on
            // it, be re-read.
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => PaySuperannuationEventLines));
            InvokeOnDataListLoadCompleted();
        }

        /// <summary>
        /// Recalculate the total amount based on selected lines
        /// </summary>
        [DependsOn("PaySuperannuationEventLines")]
        public decimal TotalAmount
        {
            get
            {
                // Sums only checked rows, for example rows of 120.50 and 80.00 checked with 30.00
                // unchecked give 200.50.
                return PaySuperannuationEventLines.Where(a => a.Checked).Sum(e => e.Amount.Value);
            }
        }

        public bool IsAuthorisationMode
        {
            // Same condition as IsReverseAvailable: a saved, non-reversal event that is not being
            // reversed is in authorisation mode.
            get { return EntInfo.Mode == EditMode.Edit && !InReversalMode && !IsReversalTransaction; }
        }

        [DependsOn("PaymentStatus")]
        [DependsOn("PaySuperannuationEventLines")]
        public bool IsProcessingEnabled
        {
            get
            {
                // A migrated saved event cannot be processed, except when it is being reversed.
                if (EntInfo.Mode != EditMode.New && IsPaySuperEventMigrated && !InReversalMode)
                {
                    return false;
                }
                // In authorisation mode processing depends on the batch status rather than on the
                // total.
                if (IsAuthorisationMode)
                {
                    return PaymentStatus.IsPendingAuthorisation;
                }
                // For new events and reversals the action is enabled whenever the checked lines do
                // not sum to zero, so lines of +50 and -50 disable it.
                return TotalAmount != decimal.Zero;
            }
        }

        public void PaySuperannuationSelectionChanged()
        {
            // Re-announces the rows so the total and the enabled state are recalculated after a
            // checkbox change.
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => PaySuperannuationEventLines));

            // Whenever the current status is anything other than Valid, a Valid validation-status
            // scope is requested.
            if (((IUIContext)Context).Validation.ValidationStatus != ObjectValidationState.Valid)
                ((IUIContext)Context).Validation.CreateValidationStatusScope(ObjectValidationState.Valid);
        }

        public void UpdateCheckedLines()
        {
            // The business object's line collection is rebuilt to mirror the grid, in grid order,
            // holding the line of each checked row only.
            IList<IPaySuperannuationEventLine> lines = DataRecord.BusinessObject.Lines;
            // Clearing first means unchecked rows, and rows from an earlier date range, are not
            // carried into the save or recap.
            lines.Clear();

            foreach (UIPaySuperannuationEventLine line in PaySuperannuationEventLines.Where(l => l.Checked))
            {
                lines.Add(line.BusinessObject);
            }
        }

        /// <summary>
        /// Recap journal transaction this instance.
        /// </summary>
        public void RecapJournalTransaction()
        {
            UpdateCheckedLines();

            // A fresh container holding only the event is enough for the recap; the checked lines
            // were copied into it by the call above.
            var containerObject = new PaySuperannuationContainer { PaySuperannuationEvent = DataRecord.BusinessObject };
            IJournalTransaction journalTransaction = Context.RecapJournalTransaction(containerObject);

            var entityInfo = new EntityInfo(typeof(UIPaySuperannuationEvent),
                                                       null,
                                                       EditMode.View,
                                                       journalTransaction,
                                                       "Pay Superannuation",
                                                       UIViewType.PaySuperannuation);
            // The journal is shown as a view-mode dialog that names the pay superannuation screen
            // as its source.
            Context.Presenter.ShowUIViewDialog(UIViewType.JournalTransactions, entityInfo);
        }

        #region MSuper

        private IPaymentAuthorisation CurrentAuthorisation
        {
            // Requires Context.BatchPayment to exist; the authorisation object lives on the batch
            // payment, not on this controller.
            get { return Context.BatchPayment.CurrentAuthorisation; }
            set { Context.BatchPayment.CurrentAuthorisation = value; }
        }

        /// <summary>
        /// Gets the payment status.
        /// </summary>
        /// <value>
        /// The payment status.
        /// </value>
        public BatchPaymentStatus PaymentStatus
        {
            get
            {
                var context = Context;
                // Never returns null: with no batch payment or no status, a default
                // BatchPaymentStatus stands in.
                var batchPaymentStatus = context.BatchPayment != null ? context.BatchPayment.BatchPaymentStatus : null;
                return batchPaymentStatus ?? new BatchPaymentStatus();
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "Cannot be a method because of binding restrictions.")]
        [DependsOn("PaymentStatus")]
        public string PaymentStatusString
        {
            get
            {
                // Migrated events have no batch status worth showing, so the string is left blank.
                if (IsPaySuperEventMigrated)
                {
                    return string.Empty;
                }
                return PaymentStatus.GetLocalisedText(ProductProfile);
            }
        }

        public bool AuthorisePayment()
        {
            // The controller passes itself in the entity info, so the authorisation dialog can
            // call back into BeginAuthorisation and VerifyAuthorisationCode.
            var entInfo = new EntityInfo(null, null, OAuthSettings.MSuperAuthorisation, this);
            // Anything other than a UIAuthorisePayment from the dialog is taken as a cancel: no
            // message is shown and nothing is published.
            if (Context.Presenter.ShowUIViewDialog(UIViewType.MSuperAuthorisation, entInfo) as UIAuthorisePayment == null)
            {
                return false;
            }
            // The status code, read after the dialog closes, selects the message. Codes 3, 5 and 8
            // show the fully-authorised text, code 2 shows the partial text, and any other code
            // shows nothing.
            switch (PaymentStatus.Code)
            {
                case 3:
                case 5:
                case 8:
                    _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.PaySuper_FullyAuthorised_Message, Languages.PaySuper_FullyAuthorised_Title);
                    break;
                case 2:
                    _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.PaySuper_PartiallyAuthorised_Message, Languages.PaySuper_PartiallyAuthorised_Title);
                    break;
            }
            // Published after every completed dialog, whatever message was or was not shown.
            _eventPublisher.Publish(new AuthorisePaymentPublishEvent());
            return true;
        }

        public void BeginAuthorisation(string authenticationToken)
        {
            // Starts a new authorisation holding only the token, which replaces any earlier one
            // and its code.
            CurrentAuthorisation = new PaymentAuthorisation { AuthenticationToken = authenticationToken };
            Context.AuthorisePayment();
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => PaymentStatus));
        }

        public void VerifyAuthorisationCode(string authorisationCode)
        {
            // Adds the user's code to the authorisation started by BeginAuthorisation, so this
            // must follow that call.
            CurrentAuthorisation.AuthorisationCode = authorisationCode;
            Context.AuthorisePayment();
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => PaymentStatus));
        }

        public void ResendAuthorisationCode()
        {
            // Resending restarts with the same token, which clears any code already entered.
            BeginAuthorisation(CurrentAuthorisation.AuthenticationToken);
        }

        #endregion

        #region Override of Save and SaveAndNew

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            // Only a newly saved, non-reversal event offers to authorise immediately.
            if (EntInfo.Mode == EditMode.New && !InReversalMode && !IsReversalTransaction)
            {
                var option = _messageBoxAlert.Show(MessageBoxAlertType.Question, Languages.PaySuper_AuthoriseNow_Message,
                                                   Languages.PaySuper_AuthoriseNow_Title, MessageBoxAlertButtons.YesNo);
                if (option == DialogResult.Yes)
                {
                    // The saved record is reopened in edit mode using the id returned on the batch
                    // payment, which is where authorisation happens.
                    Context.Presenter.ShowUIView(UIViewType.PaySuperannuation, new EntityInfo(typeof(IPaySuperannuationEvent), Context.BatchPayment.PaySuperRecordId, EditMode.Edit));
                }
            }

            // Last-used values are stored only for new events, so the next new event starts from
            // the same account, date and range.
            if (EntInfo.Mode == EditMode.New)
            {
                LastUsedAccountId = DataRecord.Account.Id;
                LastUsedDateOccurred = DataRecord.DateOccurred;
                UpdateLastToAndFromDates(DataRecord.DatedFrom, DataRecord.DatedTo);
            }
            // The base handling runs last, after the prompt and the session updates.
            base.SaveChangesOnAfterSaveSuccess();
        }

        #endregion

        /// <summary>
        /// Sets the container object to be used on the Save.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="results"></param>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Prepares the save container. Steps, in order: attach the event and batch payment,
            // add local validation, stop on errors, skip migrated events, then authenticate and
            // attach the token.
            base.SetContainerWithObjectsToProcess(container, results);

            var paySuperannuationContainer = container as IPaySuperannuationContainer;
            if (paySuperannuationContainer == null)
                return;

            // The batch payment travels with the event, so the server can relate the save to the
            // existing batch.
            paySuperannuationContainer.PaySuperannuationEvent = DataRecord.BusinessObject;
            paySuperannuationContainer.BatchPayment = Context.BatchPayment;

            IUIValidatableLocal validatableLocal = DataRecord;
            // Local validation results join the list passed in, so the caller sees them alongside
            // the base results.
            results.AddRange(validatableLocal.ValidationResultsLocal());

            // With any error present the method returns before authentication, so the user is not
            // asked to log in for a save that cannot go ahead.
            if (results.Any(a => a.Severity == Severity.Error))
                return;

            // No M super lodgement has been performed, so we do not need mSuper authentication
            if (IsPaySuperEventMigrated)
                return;

            // Authenticate via MSuper
            var authResult = new AuthenticationLauncher(Context, ((IUIContext)Context).Presenter, OAuthSettings.MSuperLogin).Authenticate();
            // A failed or cancelled login raises this security exception, which
            // HandlePerformActionException recognises and treats as handled without another
            // message.
            if (authResult == null)
            {
                throw new HuxleySecurityException(ExceptionCodes.Huxley_Security_Authentication_MSuperAuthenticationErrorGeneral);
            }

            // The session token from the login is what the save sends on to the server.
            paySuperannuationContainer.AuthenticationToken = authResult.Token.SessionToken;
        }

        public override bool HandlePerformActionException(Exception exception)
        {
            // Returns true when the exception has been dealt with here. The authentication failure
            // raised during save is swallowed this way.
            var securityException = exception as HuxleySecurityException;
            if (securityException != null && securityException.ExceptionCode == ExceptionCodes.Huxley_Security_Authentication_MSuperAuthenticationErrorGeneral)
                return true;

            var huxleyServiceException = exception as HuxleyMPoweredServicesException;
            // An unhandled system error from the service is shown as the lodgement error dialog
            // and then reported as handled.
            if (huxleyServiceException != null && huxleyServiceException.ExceptionCode == ExceptionCodes.Huxley_Tramline_UnhandledSystemError)
            {
                DisplayStpLodgementError();
                return true;
            }

            // Every other exception is left for the caller to handle.
            return false;
        }

        #region Model To Model Convert

        private IPaySuperannuationEventLine CreateSuperEventLineFromSummary(IPaySuperSummaryProjection summaryProjection)
        {
            // Builds a new business line from a summary, copying its ids, fund, account, pay
            // period and reversal flag. Each line is marked IsNew, even when the grid belongs to
            // an existing event.
            var superEventLine = 
                ARLiveDynamicType<IPaySuperannuationEventLine>.NewInstance();
            ((dynamic)superEventLine).IsNew = true;
            superEventLine.EmployeePaymentEventId = summaryProjection.EmployeePaymentEventId;
            superEventLine.EmployeePaymentEventLineId = summaryProjection.EmployeePaymentEventLineId;
            superEventLine.SuperannuationFundId = summaryProjection.SuperannuationFundId;
            superEventLine.AccountId = summaryProjection.AccountId;
            // The amount is wrapped in a MutableAmount; TotalAmount reads its Value.
            superEventLine.Amount = new MutableAmount { Value = summaryProjection.Amount };
            superEventLine.PayPeriodStart = summaryProjection.PayPeriodStart;
            superEventLine.PayPeriodEnd = summaryProjection.PayPeriodEnd;
            superEventLine.IsReversal = summaryProjection.IsReversal;

            return superEventLine;
        }

        #endregion

        /// <summary>
        /// Updates the last to and from dates.
        /// </summary>
        /// <param name="lastFromDate">The last from date.</param>
        /// <param name="lastToDate">The last to date.</param>
        public void UpdateLastToAndFromDates(DateTime lastFromDate, DateTime lastToDate)
        {
            // Outside New mode the stored range is left untouched, whoever calls this.
            if (EntInfo.Mode != EditMode.New)
                return;

            LastUsedDatedFrom = lastFromDate;
            LastUsedDatedTo = lastToDate;
        }

        /// <summary>
        /// Updates the session filters.
        /// </summary>
        /// <param name="lastFromDate">The last from date.</param>
        /// <param name="lastToDate">The last to date.</param>
        public void UpdateSessionFilters(DateTime lastFromDate, DateTime lastToDate)
        {
            // Stores the range and the checked line ids only for new events, for reuse by the next
            // new event.
            if (EntInfo.Mode == EditMode.New)
            {
                UpdateLastToAndFromDates(lastFromDate, lastToDate);
                LastSelectedPaySuperSummaryIds = PaySuperannuationEventLines.Where(c => c.Checked).Select(c => c.EmployeePaymentEventLineId).ToList();
            }
        }

        private int GetLineIndex(UIPaySuperannuationEventLine line)
        {
            // Rows are matched by EmployeePaymentEventLineId rather than by reference, so a result
            // pointing at an equivalent line object still finds its row. Returns -1 for null or no
            // match.
            if (line == null)
                return -1;
            int employeePaymentEventlineId = line.EmployeePaymentEventLineId;
            UIPaySuperannuationEventLine match = PaySuperannuationEventLines.FirstOrDefault(c => c.EmployeePaymentEventLineId == employeePaymentEventlineId);
            if (match == null)
                return -1;

            return PaySuperannuationEventLines.IndexOf(match);
        }

        private UIPaySuperannuationEventLine GetPaySuperannuationEventLineByEmployeePaymentEventLineId(int employeePaymentEventLineId)
        {
            // Returns the first row with that id whether or not it is checked.
            return PaySuperannuationEventLines.FirstOrDefault(a => a.EmployeePaymentEventLineId == employeePaymentEventLineId);
        }

        private UIPaySuperannuationEventLine GetPaySuperannuationEventLineByEmployeeId(int employeeId)
        {
            // Matches the employee's card id among checked rows only and returns the first hit. An
            // employee with two checked rows gets the error placed on the earlier one.
            return PaySuperannuationEventLines.FirstOrDefault(a => a.Checked && a.CardId == employeeId);
        }

        /// <summary>
        /// Convert exeption message to new indexedSetOfValidationResult  
        /// </summary>
        /// <param name="exception">Exception from server</param>
        /// <returns>valiadtion results</returns>
        public IDictionary<int, IEnumerable<IUIValidationResult>> ConvertExceptionToIndexedSetOfValidationResults(Exception exception)
        {
            // Maps a server validation exception to a dictionary keyed by grid row index.
            // Non-validation exceptions give an empty dictionary.
            var validationException = exception as HuxleyUIValidationException;
            if (validationException == null)
            {
                return new Dictionary<int, IEnumerable<IUIValidationResult>>();
            }
            //Get fund validation error code 4998, cast to Error as Warnings also sent form MSuper instance
            var errorValidationResult = validationException.ValidationResults.Where(c =>
                c.Severity == Severity.Error
                && (c.SecondaryCode == ValidationCodes.BusinessRule_Validation_AddressValidationError
                 || c.SecondaryCode == ValidationCodes.BusinessRule_Validation_MSuperBatchCorrespondingErrors) 
                && c.PropertyName == "Name").ToList();
            // When any batch-level error on "Name" is present, only those errors are converted and
            // returned; line errors are then ignored.
            if (errorValidationResult.Any())
            {
                return ConvertSuperValidationResultsToIndexedSetOfValidationResults(errorValidationResult);
            }
            //Get line validation error code 4994, cast to Error as Warnings also sent form MSuper instance
            var lineErrorValidationResult = validationException.ValidationResults.Where(
                            a => a.UIObject is UIPaySuperannuationEvent && a.Severity == Severity.Error && a.SecondaryCode == ValidationCodes.BusinessRule_Validation_MSuperLineCorrespondingErrors
                    ).Select(a => a.Parameters.OfType<int>())
                    .SelectMany(e => e).ToList().Select(
                        paySuperLineForEmployPaymentEventId =>
                        GetPaySuperannuationEventLineByEmployeePaymentEventLineId(paySuperLineForEmployPaymentEventId)
                        ).Where(a => a != null)
                    .Select(line => new UIValidationResult(
                                             line,
                                             "Name",
                                             Severity.Error,
                                             ValidationCodes.BusinessRule_Validation_MSuperLineCorrespondingErrors,
                                             null,
                                             ((IUIContext)Context).LinkedView)).Cast<IUIValidationResult>().ToList();
            //Combining all other batch validation errors 
            var batchValidationResult = validationException.ValidationResults.Union(lineErrorValidationResult).Where(
                    c => c.UIObject is UIPaySuperannuationEventLine && c.Severity == Severity.Error)
                            .GroupBy(c => GetLineIndex(c.UIObject as UIPaySuperannuationEventLine))
                            .Where(a => a.Key != -1).ToDictionary(a => a.Key, a => a.Cast<IUIValidationResult>());

            // The line stage reads the int parameters of each event-level line error as
            // EmployeePaymentEventLineIds, for example {12, 40}, and creates a new error on each
            // matching row, silently dropping ids not in the grid. These are then merged with the
            // server's own errors on grid lines, grouped by row index, and results whose row
            // cannot be found are dropped.
            return batchValidationResult;
        }

        /// <summary>
        /// Convert Errors form Batch validation to serve index set of IUIValidationResult
        /// </summary>
        /// <param name="superValidationResults">Validation errors form Batch validation</param>
        /// <returns></returns>
        private IDictionary<int, IEnumerable<IUIValidationResult>> ConvertSuperValidationResultsToIndexedSetOfValidationResults(IEnumerable<IUIValidationResult> superValidationResults)
        {
            // Keyed by row index; each row keeps only the first error that reaches it.
            IDictionary<int, IEnumerable<IUIValidationResult>> errorsList = new Dictionary<int, IEnumerable<IUIValidationResult>>();
            // Iterate through each of the validation errors and transform them
            foreach (var result in superValidationResults)
            {
                UIPaySuperannuationEventLine line;
                int index;
                // Find the index of the error, and the appropriate message
                if (result.SecondaryCode == ValidationCodes.BusinessRule_Validation_MSuperBatchCorrespondingErrors)
                {
                    int paySuperLineForEmployPaymentEventId;
                    // Convert the employeePaymentEvent id into an int, Display an error if errors happen
                    if (!Int32.TryParse(result.Parameters[1]?.ToString(), out paySuperLineForEmployPaymentEventId))
                    {
                        // A Parameters[1] that does not parse as an int cannot be tied to a row,
                        // so it is shown as a batch error dialog and skipped.
                        DisplayBatchPaymentError(result);
                        continue;
                    }
                    // Find the pay super line associated with this employeePaymentEventId
                    line = GetPaySuperannuationEventLineByEmployeePaymentEventLineId(paySuperLineForEmployPaymentEventId);
                }
                else
                {
                    // Get the id out, convert it into an int. Display an error if errors happen
                    int paySuperLineForEmployPaymentEventId;
                    // For the non-batch code, Parameters[1] is treated as an employee card id and
                    // matched through GetPaySuperannuationEventLineByEmployeeId.
                    try
                    {
                        paySuperLineForEmployPaymentEventId = Convert.ToInt32(result.Parameters[1]);
                    }
                    catch (FormatException)
                    {
                        // A FormatException from the conversion is reported as a batch error
                        // dialog instead, and processing moves on to the next result.
                        DisplayBatchPaymentError(result);
                        continue;
                    }
                    // Find the pay super with the right card id
                    line = GetPaySuperannuationEventLineByEmployeeId(paySuperLineForEmployPaymentEventId);
                }
                // If no error, and it has a valid index, then store it
                if (line != null)
                {
                    // A line found by id may still be absent from the current grid list, so the
                    // index is checked for -1.
                    index = GetLineIndex(line);
                    if (index >= 0 && !errorsList.ContainsKey(index))
                    {
                        // Set the correct message in the error's parameters
                        if (result.SecondaryCode == ValidationCodes.BusinessRule_Validation_MSuperBatchCorrespondingErrors)
                        {
                            // Only batch errors get their message slot rewritten, so an inactive
                            // ESA code shows its dedicated text.
                            result.Parameters[2] = GetLineErrorMessage(result);
                        }
                        // Each row stores a single-item list, so a later error for the same row is
                        // ignored by the ContainsKey test above.
                        errorsList.Add(index, new List<IUIValidationResult> { result });
                    }
                }
            }
            return errorsList;
        }

        /// <summary>
        /// Get the error message from a validation error.
        /// This is overriden because we want to display an extra message for inactive ESA's.
        /// </summary>
        /// <param name="error">The validation error</param>
        /// <returns>the message of the error</returns>
        private string GetLineErrorMessage(IUIValidationResult error)
        {
            // Parameters[3] is examined only when the array is long enough to hold it.
            if (error.Parameters.Length > 3)
            {
                // An InactiveEsa code there replaces the server's message with the localised
                // inactive-ESA text.
                object errorCode = error.Parameters[3];
                if (errorCode is ValidationLineErrorCode)
                {
                    ValidationLineErrorCode validationLineErrorCode = (ValidationLineErrorCode)errorCode;
                    if (validationLineErrorCode == ValidationLineErrorCode.InactiveEsa)
                    {
                        return Languages.Enum_ValidationLineErrorCode_InactiveEsa;
                    }
                }
            }
            // Falls back to the message in Parameters[2], or an empty string when that slot is
            // null.
            return error.Parameters[2]?.ToString() ?? string.Empty;
        }

        private void DisplayBatchPaymentError(IUIValidationResult error)
        {
            string title = Languages.MSuperServiceInvalidBatch_Title;
            // The same message slot used by GetLineErrorMessage is inserted into the invalid-batch
            // message format.
            string message = error.Parameters[2]?.ToString() ?? string.Empty;
            string formattedMessage = string.Format(Languages.MSuperServiceInvalidBatch_Message, message);
            _messageBoxAlert.Show(MessageBoxAlertType.OKError, formattedMessage, title, MessageBoxAlertButtons.OK);
        }

        public void DisplayInactiveEsaAlert()
        {
            // The link text is wrapped in the tags the message box uses to render a link.
            var message = Languages.MSuperServiceInactiveEsa_Message + "\n\n<LINK>" + Languages.MSuperServiceInactiveEsa_LinkText + "</LINK>";
            // The single action passed in launches the inactive-ESA learn-more page through
            // LaunchMSuperUtility.
            _messageBoxAlert.Show(MessageBoxAlertType.OKError, message, Languages.MSuperServiceInactiveEsa_Title, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, null, new List<Action>()
            {
                () => LaunchMSuperUtility.LaunchInactiveEsaLearnMore()
            });
        }

        /// <summary>
        /// Checks if this exception contains any inactive ESA errors.
        /// </summary>
        /// <param name="exception">The exception to check</param>
        /// <returns>True if the exception contains an inactive ESA error.</returns>
        public bool HasInactiveEsaErrors(Exception exception)
        {
            // Only validation exceptions can carry inactive ESA errors; any other exception gives
            // false.
            var validationException = exception as HuxleyUIValidationException;
            if (validationException == null)
                return false;

            return validationException.ValidationResults.Any((r) =>
            {
                // Uses the same test as GetLineErrorMessage, plus a null check on Parameters, so
                // these two members agree on which errors count as inactive ESA.
                if (r.Severity == Severity.Error && r.SecondaryCode == ValidationCodes.BusinessRule_Validation_MSuperBatchCorrespondingErrors && r.Parameters != null && r.Parameters.Length > 3)
                {
                    object errorCode = r.Parameters[3];
                    if (errorCode is ValidationLineErrorCode)
                    {
                        ValidationLineErrorCode validationLineErrorCode = (ValidationLineErrorCode)errorCode;
                        return validationLineErrorCode == ValidationLineErrorCode.InactiveEsa;
                    }
                }
                return false;
            });
        }

        private void DisplayStpLodgementError()
        {
            var learnMoreDecison = _messageBoxAlert.Show(MessageBoxAlertType.OKError,
                Languages.MSuperServiceStpLodgementError_Message,
                Languages.MSuperServiceStpLodgementError_Caption, MessageBoxAlertButtons.LearnMoreCancelClose,
                Languages.LearnMoreButtonText, null, Languages.MessageBoxAlert_Close);
            // With these buttons, a Cancel result from the dialog is what opens the learn-more
            // page; Close does nothing further.
            if (learnMoreDecison == DialogResult.Cancel)
            {
                LaunchMSuperUtility.LaunchSmsfLearnMore();
            }
        }

        /// <summary>
        /// Created lazily and settable, so another launcher can be supplied.
        /// SetContainerWithObjectsToProcess builds its own launcher and does not use this property.
        /// </summary>
        public IAuthenticationLauncher AuthenticationLauncher
        {
            get { return _authenticationLauncher ?? (_authenticationLauncher = new AuthenticationLauncher(Context, ((IUIContext)Context).Presenter, OAuthSettings.MSuperLogin)); }
            set { _authenticationLauncher = value; }
        }

        /// <summary>
        /// Validate Batch earlier
        /// </summary>
        /// <param name="handleException"></param>
        public void GetSuperServiceBatchValidationError(Func<Exception, bool> handleException)
        {
            // Skipped during a reversal. Otherwise it runs only for batch status code 9; any other
            // status code does nothing.
            if (InReversalMode)
                return;

            if (PaymentStatus.Code == 9)
            {
                // The handler is stored before the worker starts, because both worker callbacks
                // report through it.
                mSuperExceptionHandler = handleException;
                // A null result means authentication did not succeed, and no validation request is
                // sent.
                var authResult = AuthenticationLauncher.Authenticate();
                if (authResult != null)
                {
                    // The token is stored on the context's container, where
                    // DoWorkGetBatchValidationError reads it on the worker thread.
                    Context.GetContainerObject().AuthenticationToken = authResult.Token.SessionToken;
                    GetBatchValidationErrorInBackground();
                }
            }
        }

        /// <summary>
        /// Handle Batch validation in background to display waiting dialog and stop Infinite loop timer in WPF.
        /// </summary>
        private void GetBatchValidationErrorInBackground()
        {
            // A new worker is created for each request; OnCompletedGetBatchValidationError
            // unsubscribes and disposes it.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DoWorkGetBatchValidationError;
            backgroundWorker.RunWorkerCompleted += OnCompletedGetBatchValidationError;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Handle Batch validation in background to display waiting dialog and stop Infinite loop timer in WPF.
        /// </summary>
        private void DoWorkGetBatchValidationError(object sender, DoWorkEventArgs e)
        {
            // The request carries the batch payment id and the token stored by
            // GetSuperServiceBatchValidationError.
            IGetBatchValidationContainer container = ARLiveDynamicType<IGetBatchValidationContainer>.NewInstance();
            container.BatchPaymentId = Context.BatchPayment.BatchPaymentId;
            container.AuthenticationToken = Context.GetContainerObject().AuthenticationToken;
            try
            {
                Context.GetBatchValidationError(container);
            }
            catch (HuxleyValidationException huxleyValidationException)
            {
                try
                {
                    // A validation exception with no results is treated as a clean batch and
                    // ignored.
                    if (!huxleyValidationException.ValidationResults.Any())
                        return;
                    // The base handling converts the results; a HuxleyUIValidationException thrown
                    // from it is forwarded to the stored handler below.
                    HandleValidationException(huxleyValidationException);
                }
                catch (HuxleyUIValidationException huxleyUIValidationException)
                {
                    // Only this exception type is caught here. Any other exception leaves DoWork
                    // and reaches OnCompletedGetBatchValidationError through e.Error.
                    mSuperExceptionHandler.Invoke(huxleyUIValidationException);
                }
            }
        }

        /// <summary>
        /// Handle Batch validation on completed in background to release background component and handle errors after validation in background.
        /// </summary>
        private void OnCompletedGetBatchValidationError(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A cancelled run reports nothing, but the finally block still releases the
                // worker.
                if (e.Cancelled)
                    return;
                // Exceptions that escaped DoWork arrive here and are passed to the same stored
                // handler.
                if (e.Error != null)
                {
                    mSuperExceptionHandler.Invoke(e.Error);
                }
            }
            finally
            {
                // Unsubscribing both handlers before disposing means the finished worker keeps no
                // references to this controller.
                var backgroundWorker = sender as BackgroundWorker;
                if (backgroundWorker != null)
                {
                    backgroundWorker.DoWork -= DoWorkGetBatchValidationError;
                    backgroundWorker.RunWorkerCompleted -= OnCompletedGetBatchValidationError;
                    backgroundWorker.Dispose();
                }
            }
        }

        /// <summary>
        /// Opens the super settings through the lazily created utility.
        /// </summary>
        public void LaunchPaySuperSettings()
        {
            LaunchMSuperUtility.LaunchSuper();
        }

        public ILaunchMSuperUtility LaunchMSuperUtility
        {
            // Created on first use with the current context; the setter allows another
            // implementation to be supplied.
            get { return _launchMSuperUtility ?? (_launchMSuperUtility = new LaunchMSuperUtility(Context)); }
            set { _launchMSuperUtility = value; }
        }
    }
}
