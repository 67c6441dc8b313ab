/*
 * Runs a general journal entry screen. It loads an existing journal, a reversal, a blank journal
 * or a recurring template's container, tracks which mode is active, and puts the edited event back
 * into the container when saving. The startup parameters choose the mode: two parameters holding a
 * general-journal schedule switch to record-now or edit-template mode, zero parameters load the
 * journal's existing in-tray links, and one parameter links a new document.
 * OnAfterDataRecordCreated reads _lastEventIdRead and _useCustomNumber, which only GetNewItem and
 * GetDataObject set. In-tray state lives in _inTrayContainer and is kept current by the link,
 * unlink and notification methods. Thumbnails load on a background task and are reported through
 * the notifier passed to SetThumbnailNotifier.
 */
using System.Data;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Utils.Controller;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DateUtility = VALNEVIK.Huxley.Utilities.DateUtility;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using VALNEVIK.ARLive.Dynamic;

namespace VALNEVIK.Huxley.UI.Controllers.RecordJournal
{
    /// <summary>
    /// The generic base is given the accounting service, the event interface and the UI list and
    /// event types. The two extra interfaces let the controller receive in-tray notifications and
    /// unlink documents.
    /// </summary>
    public class RecordJournalController : BaseControllerEvent<IGeneralAccountingService, IGeneralAccountingEvent, UIGeneralAccountingEventList, UIGeneralAccountingEvent>, IReceiveInTrayNotification, IDoInTrayUnlink
    {
        /// <summary>
        /// Used by DoUnlink to time the unlink call and to record its failures.
        /// </summary>
        private static readonly Huxley.VersionIndependent.Utilities.Logging.ILogger Logger = Huxley.VersionIndependent.Utilities.Logging.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copied from whichever container GetDataObject or GetNewItem last loaded, and read by
        /// TransactionsCantBeChanged.
        /// </summary>
        private bool _isFinanciallyEditable;
        /// <summary>
        /// Taken from the new-item container, written into the save container, and reset to false
        /// after each successful save.
        /// </summary>
        private bool _updateTemplateOnSave;

        private readonly Lazy<IAttachmentTrackingHelper> _trackingHelper;

        /// <summary>
        /// Set only in record-now mode; GetNewItem uses its ActionId to fetch the template's
        /// container.
        /// </summary>
        private IScheduleList _recurringSource;

        /// <summary>
        /// Holds this journal's in-tray links. It stays null until a link is handled or a
        /// notification arrives.
        /// </summary>
        private IConveyLinkedDocumentsContainer _inTrayContainer;

        /// <summary>
        /// The template's action id in edit-template mode. Otherwise it stays 0, and that value is
        /// still copied into the save container.
        /// </summary>
        private int _actionId;

        /// <summary>
        /// Event number from the most recent container read. In record-now mode it is either the
        /// template's custom number or the next event id.
        /// </summary>
        private string _lastEventIdRead;
        private bool _useCustomNumber;

        /// <summary>
        /// Id the context reports after a successful save; GetFormReturnValue prefers it over
        /// DataRecord.Id.
        /// </summary>
        private int? _lastSavedRecordJournalId;
        /// <summary>
        /// Zero means the calling form is not worked out yet. IsCalledFrom works it out from the
        /// parameters and caches it.
        /// </summary>
        private CallingForm _isCalledFrom;

        public RecordJournalController()
        {
            // Lazy initialise as Context will not be set at the constructor's time
            _trackingHelper = new Lazy<IAttachmentTrackingHelper>(() =>
                new AttachmentTrackingHelper<RecordJournalController>(this, () => "GeneralJournal"));
        }

        /// <summary>
        /// Narrows the base context to the record-journal interface. The cast throws
        /// InvalidCastException if the base context is of another type.
        /// </summary>
        public new IRecordJournalContext Context => (IRecordJournalContext)base.Context;

        /// <summary>
        /// Stored in the session under the cash tax-inclusive form type, with true as the default
        /// when nothing is stored. New non-recurring journals read it, and every successful save
        /// writes it.
        /// </summary>
        public bool LastUsedTaxInclusive
        {
            get { return SessionStore.GetStoredTaxInclusiveValue(StoreKeys.LastUsedRecordJournaTaxInclusive, TaxInclusiveFormType.Cash, true); }
            set { SessionStore.SetStoredTaxInclusiveValue(StoreKeys.LastUsedRecordJournaTaxInclusive, TaxInclusiveFormType.Cash, value); }
        }

        public DateTime? LastUsedDateOccurred
        {
            get { return SessionStore.GetDateTime(StoreKeys.LastUsedRecordJournalDateOccurred); }
            set
            {
                // A null value removes the key, so InitializeDateOccurred falls back to the
                // client's current date.
                if (value.HasValue)
                {
                    SessionStore.SetDateTime(StoreKeys.LastUsedRecordJournalDateOccurred, value.Value);
                }
                else
                {
                    SessionStore.ClearKey(StoreKeys.LastUsedRecordJournalDateOccurred);
                }
            }
        }

        #region InTray properties
        public UIDocument InTrayDocument { get; set; }

        public int AttachmentCount { get; set; }
        #endregion

        /// <summary>
        /// Each access asks the context to create the service again.
        /// </summary>
        private IGeneralAccountingEventTemplateService GeneralAccountingEventTemplateService => Context.CreateService<IGeneralAccountingEventTemplateService>();

        #region Controller Overrrides
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // Clears all mode flags first, so every initialisation starts in plain entry mode
            // before the parameters are examined.
            MustExitOnSave = false;
            IsInRecurringMode = false;
            _recurringSource = null;
            IsInEditTemplateMode = false;

            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Length >= 2)
                {
                    // Both casts use 'as', so a parameter of the wrong type becomes null and the
                    // controller stays in plain mode.
                    var template = EntInfo.Parameters[0] as IScheduleList;
                    var actionParameter = EntInfo.Parameters[1] as RecordJournalActionParameter?;

                    // Only general-journal templates change the mode. Any other template type, or
                    // any other action value, leaves the defaults in place.
                    if (template != null && actionParameter.HasValue && template.TemplateType == TemplateType.GeneralJournal)
                    {
                        switch (actionParameter.Value)
                        {
                            case RecordJournalActionParameter.RecordNow:
                                // Records a new journal from the template: GetNewItem later reads
                                // the template container through this source, and the screen exits
                                // after saving.
                                _recurringSource = template;
                                IsInRecurringMode = true;
                                MustExitOnSave = true;
                                break;
                            case RecordJournalActionParameter.EditRecurring:
                                // Edits the template itself. GetDataObject later uses _actionId to
                                // pick the container, and SetContainerWithObjectsToProcess writes
                                // it back into the save container.
                                _actionId = template.ActionId;
                                EditTemplateSource = template;
                                IsInEditTemplateMode = true;
                                MustExitOnSave = true;
                                break;
                        }
                    }
                }
                else
                {
                    // With fewer than two parameters, zero means an existing journal whose links
                    // are loaded, and one means a document to link. Any other count does nothing.
                    switch (EntInfo.Parameters?.Length)
                    {
                        case 0:
                            HandleExistingLink();
                            break;
                        case 1:
                            HandleNewLink();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        protected override void OnAfterDeleteItem()
        {
            // Only documents that carry an inTrayId relationship are unlinked. A null container or
            // a null list ends the method without sending a notification.
            var linkedDocs = _inTrayContainer?.LinkedDocuments?
                .Where(d => d.Relationships.Any(r => r.Key == "inTrayId"));
            if (linkedDocs == null) return;
            foreach (var document in linkedDocs)
            {
                // Builds a fresh link for the document, then swaps its DocumentId for the in-tray
                // item id, so the unlink targets that item.
                var toUnlink = GetLinkedDocument(document);
                // It can be assumed that we can parse this Guid
                // as the linked docs will all have a corresponding In Tray Item Id
                var docId = Guid.Parse(toUnlink.Document.Relationships.First(r => r.Key == "inTrayId").Value);
                toUnlink.DocumentId = docId;

                DoUnlink(toUnlink);
            }

            // A null details value passes the relationship filter in ReceiveInTrayNotification, so
            // every receiver handles this notification.
            UIContext.FireInTrayNotification(InTrayNotificationType.AllDocumentsUnlinked, null);
        }
        #endregion

        #region private functions for In Tray document handling

        private void HandleExistingLink()
        {
            var transactionId = Convert.ToInt32(EntInfo.Id ?? 0);
            if (transactionId > 0)
                Context.GetContainerObject(transactionId);

            // Only the head linked document is shown. Until the thumbnail loads, it appears as a
            // placeholder that carries just its id and a spinner image.
            _inTrayContainer = GetLinkedDocumentConveyingContainer();
            if (_inTrayContainer?.LinkedDocument == null) return;
            var documentToLink = ARLiveDynamicType<IDocument>.NewInstance();
            documentToLink.DocumentId = _inTrayContainer.LinkedDocument.DocumentId.ToString();
            InTrayDocument = new UIDocument(documentToLink) { SourceImage = Resources.Resources.Spinner_WhiteBackground };

            LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
        }

        /// <summary>
        /// Fetches the thumbnail off the UI thread and applies it through the synchronization
        /// context captured at the time of the call.
        /// TaskScheduler.FromCurrentSynchronizationContext throws if no such context exists, so
        /// callers must be on a thread that has one, normally the UI thread.
        /// </summary>
        protected void LoadInTrayDocumentThumbnailInBackground(IConveyLinkedDocumentsContainer container)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Determine the source of the thumbnail
                    var thumbnailUri = container.LinkedDocument?.Document?.ThumbnailUri
                                       ?? Context.GetDocumentMetadata(InTrayDocument.DocumentId)?.ThumbnailUri;

                    // The helper returns a lookup keyed by URI, so the result is read back with
                    // the same URI. Any exception, including a missing key, turns into null and
                    // leaves the spinner showing.
                    return thumbnailUri == null ? null : new SmartBillsHelper().GetImageThumbnails(new List<string> { thumbnailUri })[thumbnailUri];
                }
                catch (Exception)
                {
                    return null;
                }
            }).ContinueWith(task =>
            {
                try
                {
                    var result = task.Result;
                    // A null result keeps the placeholder image and skips the notifier.
                    if (result == null) return;
                    InTrayDocument.SourceImage = result;
                    // Lets the view refresh once the image has changed.
                    _fnNotify?.Invoke();
                }
                catch (Exception)
                {
                    // do not do anything or the notification might not bubble up to other parts of the UI
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Get linked document conveying container.
        /// Calls to this method must be wrapped in BeginInvoke and
        /// and EndInvoke if this method is being called from a thread that
        /// is not the main thread.
        /// </summary>
        public IConveyLinkedDocumentsContainer GetLinkedDocumentConveyingContainer()
        {
            // A missing id, a zero id or an id that cannot be converted all give an empty
            // container with no linked documents, as for an unsaved journal.
            if (EntInfo.Id == null)
            {
                return NewLinkedDocumentsContainer();
            }

            int entityId;
            try
            {
                entityId = Convert.ToInt32(EntInfo.Id);
                if (entityId == 0)
                {
                    return NewLinkedDocumentsContainer();
                }
            }
            catch (Exception)
            {
                return NewLinkedDocumentsContainer();
            }

            // Loads the journal's container by id, then asks the context for the documents linked
            // to it.
            var container = Context.GetContainerObject(entityId);

            return Context.GetLinkedDocuments(container);
        }

        private void HandleNewLink()
        {
            // Takes the first parameter as a UIDocument. The link is saved through the context
            // straight away, before the local container is updated.
            var parameter = EntInfo.GetParameter<UIDocument>(0, null);
            if (parameter == null) return;

            var toLink = GetLinkedDocument(parameter.Source);

            Context.LinkDocument(toLink);

            _inTrayContainer = GetLinkedDocumentConveyingContainer();
            // If the journal has no head document yet, the new one becomes the head and the only
            // entry, and it is shown as passed in. Otherwise the existing head stays on screen,
            // and the new link is stored as LastLinkedDocument, which UnlinkDocument prefers.
            if (_inTrayContainer.LinkedDocument == null)
            {
                _inTrayContainer.LinkedDocument = toLink;
                _inTrayContainer.LinkedDocuments = new[] { toLink.Document };

                InTrayDocument = parameter;
            }
            else
            {
                _inTrayContainer.LastLinkedDocument = toLink;
                InTrayDocument = new UIDocument(_inTrayContainer.LinkedDocument.Document) { SourceImage = Resources.Resources.Spinner_WhiteBackground };

                LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
            }
            // This flag is what allows UnlinkDocument to act later.
            _inTrayContainer.DidLinkDocument = true;
            // The notification carries the document count and this journal's UID, so receivers
            // working on other journals ignore it.
            UIContext.FireInTrayNotification(
                InTrayNotificationType.AllDocumentsUnlinked,
                new InTrayNotification
                {
                    Count = _inTrayContainer.LinkedDocuments.Length,
                    Relationship = new AttachmentRelationship
                    {
                        Key = "JournalUID",
                        Value = DataRecord?.BusinessObject.UID?.ToString()
                    }
                });
        }

        public int NumOfAttachments(string uid)
        {
            // Files that are not online always report 0. Online files look up the count for the
            // uid in the result the context returns.
            return Context.IsOnlineFile ? Context.GetCount(uid)[uid] : 0;
        }

        /// <summary>
        /// Unlink the Physical Document with the Transaction. 
        /// </summary>
        public void UnlinkDocument()
        {
            // Only undoes a link that this controller made. The most recent link wins over the
            // head document.
            if (_inTrayContainer?.DidLinkDocument != true) return;

            var toUnlink = _inTrayContainer.LastLinkedDocument ?? _inTrayContainer.LinkedDocument;
            if (toUnlink == null) return;

            // Documents without an inTrayId relationship are left linked, since DoUnlink would
            // refuse them anyway.
            if (toUnlink.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true) return;

            if (!DoUnlink(toUnlink)) return;

            // The display is cleared and the notification is sent only when the unlink succeeded.
            ClearDocumentLinkage();
            UIContext.FireInTrayNotification(InTrayNotificationType.AllDocumentsUnlinked, null);
        }

        /// <summary>
        /// Unlink the Physical Document with the Transaction.
        /// This method assumes the matching inTrayId has been set on the toUnlink's ILinkedDocument.Document.Relationships
        /// </summary>
        /// <param name="toUnlink">The document to unlink</param>
        /// <returns>True if the Unlink was successful.</returns>
        public bool DoUnlink(ILinkedDocument toUnlink)
        {
            if (toUnlink?.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true) return false;

            try
            {
                // The lifecycle uid is set to Guid.Empty on the passed object before the call, and
                // it stays empty even if the call fails.
                toUnlink.BusinessEventLifecycleUid = Guid.Empty;
                // The call is timed and logged. The unlink counts as successful only when the
                // sequence returned by LogAction is empty.
                return !Logger.LogAction(() => Context.UnlinkDocument(toUnlink),
                        taken => $"UnlinkDocument => {taken}ms")
                    .Any();
            }
            catch (Exception exception)
            {
                var message = $"Could not unlink Document '{toUnlink.DocumentId}' to the CashPaymentEvent";
                // Exceptions are logged and not rethrown, and the method then returns false.
                Logger.ErrorException(message, exception);
            }
            return false;
        }


        /// <summary>
        /// Clear the data of the Physical Document.
        /// </summary>
        public void ClearDocumentLinkage()
        {
            // Only the displayed document is cleared; _inTrayContainer keeps its lists and flags.
            InTrayDocument = null;
        }

        #endregion

        #region Overrides

        //used to initialise Date occured
        protected override void OnAfterDataRecordCreated(UIGeneralAccountingEvent dataRecord)
        {
            // The event number survives only in record-now mode with a custom-numbered template.
            // For a template without custom numbering, EventId is set to the next id and then
            // nulled straight away. Outside record-now mode it is always null.
            bool useCustomNumber = false;
            if (IsInRecurringMode && (_recurringSource != null))
            {
                dataRecord.EventId = _lastEventIdRead;
                useCustomNumber = _useCustomNumber;
            }

            if (!useCustomNumber)
            {
                dataRecord.EventId = null;
            }

            // Uses the date of the last saved new journal, or the client's current date when none
            // is stored.
            InitializeDateOccurred(dataRecord);
            // Recurring entries keep the template's tax-inclusive setting; all other new journals
            // start with the last-used value.
            if (!IsInRecurringMode)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
            }

            dataRecord.IsSale = true; //Sale is default
            dataRecord.CreatedByScreen = UIViewType.RecordJournal;
        }

        protected override void OnAfterDataRecordLoaded(UIGeneralAccountingEvent dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // The record is told whether template mode is on. In template mode the loaded date is
            // then replaced by the last-used date or today.
            DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;
            if (IsInEditTemplateMode)
            {
                InitializeDateOccurred(dataRecord);
            }
        }

        public override bool RequireSaveChanges()
        {
            // Template edits always count as needing a save, even with no changes.
            return IsInEditTemplateMode || base.RequireSaveChanges();
        }

        /// <summary>
        /// The reversal gets no event number of its own. Its memo is built from the original's
        /// number and its short date in the context culture, and the tax and sale or purchase flags
        /// are copied from the original.
        /// </summary>
        protected override void OnAfterLoadReversal(UIGeneralAccountingEvent orginal)
        {
            DataRecord.EventId = null;
            DataRecord.Memo = string.Format(Languages.Transaction_ReversalMemoText, orginal.EventId, LocalisationUtils.GetFormattedDateShort(orginal.DateOccurred, Context.Culture));
            DataRecord.IsTaxInclusive = orginal.IsTaxInclusive;
            DataRecord.IsSale = orginal.IsSale;
            DataRecord.IsPurchase = orginal.IsPurchase;
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();

            LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            // Only new journals update the remembered date. For example, saving a new journal
            // dated day D makes the next new journal start on day D, and the form is then reset
            // for that next entry.
            if (EntInfo.Mode == EditMode.Create)
            {
                //Change the date to what was actually entered
                LastUsedDateOccurred = DataRecord.DateOccurred;
                ResetData();
            }

            // A template update applies only to the save it came with, so later saves on this
            // screen do not repeat it.
            _updateTemplateOnSave = false;
        }

        public override IGeneralAccountingEvent GetDataObject()
        {
            IRecordJournalContainer container;

            // Template mode loads by action id. Otherwise a null id returns null, reversal mode
            // loads a reversal container, and any other case loads the journal itself.
            // Convert.ToInt32 throws when the id is not numeric.
            if (IsInEditTemplateMode)
            {
                container = Context.GetContainerObjectByActionId(_actionId);
            }
            else
            {
                if (EntInfo.Id == null) return null;

                if (InReversalMode)
                {
                    container = Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id));
                    // Remembers the next event number for EventIdRead, even though
                    // OnAfterLoadReversal clears EventId on the record.
                    _lastEventIdRead = container.NextEventId;
                }
                else
                {
                    container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
                }
            }

            // A missing container or a container without an event raises DataRecordNotFound
            // instead of returning null.
            if (container?.GeneralAccountingEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.DataRecordNotFound);
            }

            _isFinanciallyEditable = container.IsFinanciallyEditable;

            return container.GeneralAccountingEvent;
        }

        public override IGeneralAccountingEvent GetNewItem()
        {
            IRecordJournalContainer container;

            // Record-now mode always has _recurringSource set, because both are assigned together
            // at initialisation.
            if (IsInRecurringMode)
            {
                container = Context.GetContainerObjectByActionId(_recurringSource.ActionId);
                if (container != null)
                {
                    _useCustomNumber = container.UseCustomNumber;
                    // A template with custom numbering supplies its own number. Otherwise the next
                    // event id is used.
                    _lastEventIdRead = _useCustomNumber ? container.CustomNumber : container.NextEventId;
                }
            }
            else
            {
                container = Context.GetNewContainerObject();
                if (container != null)
                {
                    _lastEventIdRead = container.NextEventId;
                }
            }

            // A null container from either branch ends creation with an exception.
            if (container == null) throw new NoNullAllowedException();

            _isFinanciallyEditable = container.IsFinanciallyEditable;

            _updateTemplateOnSave = container.UpdateTemplateOnSave;

            return container.GeneralAccountingEvent;
        }

        #endregion

        #region Propertie
        public bool IsDateOccurredInLockPeriod
        {
            get
            {
                Boolean isDateOccurredLocked = false;
                if ((CompanyPreferences != null) && (DataRecord != null) && CompanyPreferences.LockPeriods)
                {
                    // A null LockDate makes the comparison null, which is not greater than 0, so
                    // the date is not locked. The lock date's time is dropped but DateOccurred's
                    // is kept: with a lock date of day D, an occurrence on day D-1 is locked,
                    // while one on day D at midnight compares equal and is not locked.
                    isDateOccurredLocked = CompanyPreferences.LockDate?.Date.CompareTo(DataRecord.DateOccurred) > 0;
                }
                return isDateOccurredLocked;
            }
        }

        public bool TransactionsCantBeChanged
        {
            get
            {
                //The reason is that if you convert a pay period spending money from a normal transaction to a template, we SHOULD allow editing
                if (IsInEditTemplateMode) 
                {
                    return false;
                }

                // Missing preferences also allow editing. Otherwise editing is blocked when the
                // company disallows changes or the loaded container is not financially editable.
                return (CompanyPreferences != null) && (!CompanyPreferences.ChangeableTransactions || !_isFinanciallyEditable);
            }
        }

        public bool ShowCategory
        {
            get
            {
                return ((CompanyPreferences != null) && CompanyPreferences.TrackCategories);
            }
        }

        public bool IsPeriod13Allowed
        {
            get { return Context.AccountingProperties.NumberPeriods == 13; }
        }

        public bool IsSaleOrPurchase
        {
            get
            {
                // False until a record is loaded, so the DataRecord flags are read only when they
                // exist.
                return IsDataRecordLoaded && (DataRecord.IsPurchase || DataRecord.IsSale);
            }
        }

        public bool WarnTransNoJobAssigned
        {
            get
            {
                return (CompanyPreferences != null) && CompanyPreferences.WarnTransactionNoJobAssigned;
            }
        }
        #endregion

        #region Properties
        public bool IsInRecurringMode { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public IScheduleList EditTemplateSource { get; private set; }
        /// <summary>
        /// True while no record is loaded.
        /// </summary>
        public bool IsMigratedForeign => !IsDataRecordLoaded || DataRecord.IsMigratedForeign;
        public string EventIdRead => _lastEventIdRead;
        #endregion

        #region Validation  
        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        public IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            // Builds a template from the current business object and validates it with the
            // template service. Nothing is saved.
            var template = GeneralAccountingEventTemplateService.CreateTemplateFromEvent(DataRecord.BusinessObject);
            return GeneralAccountingEventTemplateService.Validate(template);
        }
        #endregion

        /// <summary>
        /// True only after initialisation in record-now or edit-template mode.
        /// </summary>
        public bool MustExitOnSave { get; private set; }

        public void RemoveZeroDollarAmountLinesOnNewJournal()
        {
            if (DataRecord.IsNew)
            {
                UIGeneralAccountingEventLine zeroLine;
                // Searches again after every removal instead of removing inside a loop over the
                // list, so the collection is never changed while it is being enumerated. For
                // example, amounts 0, 5, 0 take two removals and leave just 5.
                while ((zeroLine = DataRecord.Lines.FirstOrDefault(l => l.Amount == 0)) != null)
                    DataRecord.Lines.Remove(zeroLine);
            }
        }

        public void TrackOpenGeneralJournalAttachmentWindow()
        {
            // The empty-guid string stands in for the UID when there is no record or no UID.
            var uid = DataRecord?.BusinessObject.UID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackOpenAttachmentWindow(uid);
        }

        public void TrackAddGeneralJournalAttachment(string fileSizeInKb, string fileType)
        {
            var uid = DataRecord?.BusinessObject.UID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackAddAttachment(fileSizeInKb, fileType, uid);
        }

        public void TrackRemoveGeneralJournalAttachment(string fileSizeInKb, string fileType)
        {
            var uid = DataRecord?.BusinessObject.UID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackRemoveAttachment(fileSizeInKb, fileType, uid);
        }

        public void TrackFailedToAttachDocument(NewDocumentState invalidState)
        {
            var uid = DataRecord?.BusinessObject.UID?.ToString() ?? Guid.Empty.ToString();
            _trackingHelper.Value.TrackFailedToAttachDocument(invalidState, uid);
        }

        public void TrackCreateGeneralJournal()
        {
            // Prefers the id from the last save. A null id is sent as a null TransactionId value.
            var journalId = GetFormReturnValue();

            var properties = new Dictionary<string, string>
            {
                { "TransactionType", "GeneralJournal" },
                { "TransactionId", journalId?.ToString() }
            };

            _trackingHelper.Value.TelemetryTracker.TrackTransaction(TrackableMetricValue.TransactionAction.SaveTransaction, properties);
        }

        public bool IsInvalidDocumentState(NewDocumentState state)
        {
            return DocumentHelper.IsInvalidDocumentState(state);
        }

        public string ConvertFileSizeToKb(string fileSizeInBytes)
        {
            return DocumentHelper.ConvertFileSizeToKb(fileSizeInBytes);
        }

        #region Private helpers

        private void InitializeDateOccurred(UIGeneralAccountingEvent dataRecord)
        {
            if (LastUsedDateOccurred.HasValue)
            {
                dataRecord.DateOccurred = LastUsedDateOccurred.Value;
            } 
            else
            {
                dataRecord.DateOccurred = DateUtility.NowForClient();
            }      
        }

        #endregion

        /// <summary>
        /// Fills only record-journal containers that do not already hold an event, and only when
        /// the record can be saved. It copies the event, action id and template flags, then appends
        /// the record's local validation results to the shared list.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var recordJournalContainer = container as IRecordJournalContainer;

            if (recordJournalContainer == null) return;

            if (recordJournalContainer.GeneralAccountingEvent != null) return;
            if (!DataRecord.CanPerformSave) return;

            recordJournalContainer.GeneralAccountingEvent = DataRecord.BusinessObject;
            recordJournalContainer.ActionId = _actionId;
            recordJournalContainer.UpdateTemplateOnSave = _updateTemplateOnSave;
            recordJournalContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            var ceUIValidatable = DataRecord as IUIValidatableLocal;

            results.AddRange(ceUIValidatable.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Remembered for GetFormReturnValue and TrackCreateGeneralJournal.
            _lastSavedRecordJournalId = Context.UpdatedId;
            // The UIGeneralAccountingEvent is never "committed" itself, so we have to call this here, after the save is completed
            DataRecord.ResetIsDirty();
        }

        public int? GetFormReturnValue()
        {
            return _lastSavedRecordJournalId ?? DataRecord.Id;
        }

        public bool IsCalledFrom(CallingForm formToCheck)
        {
            // The result is worked out once and cached. MatchTransactions needs a bank feed
            // statement line as the first parameter and an account as the second; anything else is
            // Unknown.
            if (_isCalledFrom == 0)
            {
                _isCalledFrom = CallingForm.Unknown;
                if (EntInfo.Parameters != null && EntInfo.Parameters.Length >= 2)
                    if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                        if (EntInfo.Parameters[1] is UIAccount)
                            _isCalledFrom = CallingForm.MatchTransactions;
            }
            return _isCalledFrom == formToCheck;
        }

        public bool BlinkyNotRequired(HuxleyUIValidationException exception)
        {
            // Only results with Undefined severity are checked, and each must be a banking error
            // with secondary code 4153. With no such results, All returns true.
            return exception.ValidationResults.Where(x => x.Severity == Severity.Undefined)
                                              .All(x => x.PrimaryCode == UIValidationCode.BankingError &&
                                                        (int)x.SecondaryCode == 4153);
        }

        protected override IDeletingService GetDeletingService()
        {
            // Deletion goes through the record journal container service.
            return Context.CreateService<VALNEVIK.Huxley.ApplicationServices.Container.API.IRecordJournalContainerService>();
        }

        #region In Tray

        /// <summary>
        /// Set by the view; called after the in-tray display changes. A null value means no refresh
        /// happens.
        /// </summary>
        private Action _fnNotify;

        public void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details)
        {
            // A notification tied to a different journal's UID is ignored, while one without a
            // relationship is always handled.
            if (details?.Relationship != null &&
                details.Relationship.Value != DataRecord?.BusinessObject.UID?.ToString())
                return;

            // Created here on demand, so notifications can arrive before any link was loaded.
            _inTrayContainer = _inTrayContainer ?? NewLinkedDocumentsContainer();
            switch (type)
            {
                case InTrayNotificationType.DocumentAdded:
                    if (details.Document != null)
                    {
                        // The first document becomes the head and is shown with the image that
                        // came with it. Later documents fall through and are appended.
                        if (_inTrayContainer.LinkedDocument?.Document == null)
                        {
                            _inTrayContainer.LinkedDocuments = new[] { details.Document };
                            _inTrayContainer.LinkedDocument = GetLinkedDocument(details.Document);
                            InTrayDocument = new UIDocument(details.Document) { SourceImage = details.Document.SourceImage };
                            _fnNotify?.Invoke();
                            break;
                        }
                    }
                    else if (details.Document == null) // this is an 'extra' notification -- ignore.
                        break;

                    // Appending keeps the head document first in the list.
                    _inTrayContainer.LinkedDocuments = _inTrayContainer.LinkedDocuments.Concat(Enumerable.Repeat(details.Document, 1)).ToArray();
                    break;
                case InTrayNotificationType.DocumentRemoved:
                    // Removes every document that matches by id or by in-tray id, then makes the
                    // first remaining document the new head.
                    _inTrayContainer.LinkedDocuments = _inTrayContainer.LinkedDocuments
                        .Where(d => !MatchesUid(d, details.DocumentUid)).ToArray();

                    var newHeadDoc = _inTrayContainer.LinkedDocuments.FirstOrDefault();

                    _inTrayContainer.LinkedDocument = GetLinkedDocument(newHeadDoc);

                    // With no documents left, the display is cleared. Otherwise the new head shows
                    // a spinner until its thumbnail loads.
                    if (newHeadDoc == null)
                    {
                        InTrayDocument = null;
                        _fnNotify?.Invoke();
                    }
                    else
                    {
                        InTrayDocument = new UIDocument(newHeadDoc) { SourceImage = Resources.Resources.Spinner_WhiteBackground };
                        LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
                    }
                    break;
                case InTrayNotificationType.AllDocumentsUnlinked:
                    // Nothing to change for this type. Any value not handled here throws.
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public static bool MatchesUid(IDocument document, string uid)
        {
            // Matches either the document's own id or an inTrayId relationship with the same
            // value.
            return document.DocumentId == uid ||
                document.Relationships.Any(r => r.Key == "inTrayId" && r.Value == uid);
        }

        private ILinkedDocument GetLinkedDocument(IDocument document)
        {
            if (document == null)
                return null;

            var docToLink = ARLiveDynamicType<ILinkedDocument>.NewInstance();
            // Without a record, the event id is 0, and a new lifecycle uid is generated.
            docToLink.BusinessEventId = DataRecord?.Id ?? 0;
            docToLink.BusinessEventLifecycleUid = DataRecord?.BusinessObject.LifecycleUID ?? LifecycleUid();
            docToLink.BusinessEventUid = DataRecord?.BusinessObject.UID?.ToString();
            // A null DocumentId becomes Guid.Empty, and Guid.Parse throws FormatException for an
            // id that is not a GUID.
            docToLink.DocumentId = Guid.Parse(document.DocumentId ?? Guid.Empty.ToString());
            docToLink.Document = document;
            docToLink.DocType = InTrayDocumentType.PhysicalDocument;
            return docToLink;
        }

        /// <summary>
        /// Stores the new guid on the business object when one exists, so later links for the same
        /// record find it already set. Without a record, each call returns a different guid.
        /// </summary>
        private Guid LifecycleUid()
        {
            var guid = Guid.NewGuid();
            var dataRecord = DataRecord?.BusinessObject;
            if (dataRecord != null)
                dataRecord.LifecycleUID = guid;
            return guid;
        }

        private static IConveyLinkedDocumentsContainer NewLinkedDocumentsContainer()
        {
            var container = ARLiveDynamicType<IConveyLinkedDocumentsContainer>.NewInstance();
            // The empty array lets callers use Concat, Where and Length without checking for null.
            container.LinkedDocuments = Array.Empty<IDocument>();

            return container;
        }

        /// <summary>
        /// Replaces any earlier notifier.
        /// </summary>
        public void SetThumbnailNotifier(Action fnNotify)
        {
            _fnNotify = fnNotify;
        }
        #endregion
    }
}
