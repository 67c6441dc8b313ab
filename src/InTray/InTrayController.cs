/*
 * Runs an in-tray list of received documents. Loading keeps the unlinked documents, newest first,
 * and draws the first 20 thumbnails on the spot; OnAfterDataListLoaded queues the rest for
 * background loading. New files wait in DataListAdditions while their uploads run, then move into
 * DataList when they succeed. A 15-second timer checks for finished OCR, and
 * PaintAnimatedCogsImages draws animated cogs over rows still waiting for it. DataList,
 * DataListAdditions, the token source and the current cogs frame are shared by these paths.
 * DocumentStateImages must be filled before any upload is added, and a frame must be fetched
 * before cogs are drawn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.ApplicationServices.Constants;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Utils.Controller;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using VALNEVIK.Huxley.Utilities.RestClient;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.Utilities.S3;
using VALNEVIK.Huxley.Utilities.S3.Models;
using VALNEVIK.Huxley.Utilities.S3.Paths;
using VALNEVIK.Huxley.API.Utilities;
using Timer = System.Timers.Timer;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    /// <summary>
    /// Receives in-tray notifications through ReceiveInTrayNotification, but only after
    /// SubscribeNotificationHandlers has added it to the shared subscriber list.
    /// </summary>
    public class InTrayController : BaseControllerBusinessObject<IInTrayService, IDocument, IDocument, UIDocumentList, UIDocument>, IReceiveInTrayNotification
    {
        /// <summary>
        /// This is the margin at which DrawCogsOnImage places a thumbnail on its canvas. Both
        /// canvas dimensions are padded by twice TopOffset, so a 100x140 thumbnail gives a 112x152
        /// canvas.
        /// </summary>
        internal const int LeftOffset = 6;
        internal const int TopOffset = 6;
        private readonly ISmartBillsHelper _smartBillsHelper;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly IS3UploadOrchestratorFactory _s3UploadOrchestratorFactory;
        /// <summary>
        /// Builds the HTTP client for the upload orchestrator from an address. The default builds
        /// one with a ten-minute timeout.
        /// </summary>
        private readonly Func<string, IHttpRestClient> _createHttpClientFunc;
        /// <summary>
        /// Called on every OCR timer tick to make a fresh refresher over the current documents.
        /// </summary>
        private readonly Func<IInTrayContext, IEnumerable<IDocument>, Action<IDocument>, TaskScheduler, IInTrayDocumentsDataRefresher> _createDocumentRefresherFunc;
        private readonly ILogger _logger;

        /// <summary>
        /// Scheduler for the background thumbnail callbacks. It must be set before
        /// OnAfterDataListLoaded runs for a list longer than 20 rows.
        /// </summary>
        public TaskScheduler TaskSchedulerUI { get; set; }

        /// <summary>
        /// Indexed directly by state, so a missing key throws KeyNotFoundException. It needs
        /// ErrorRetry, TooLarge, DocumentType and Uploading before AddNewDocument runs, plus any
        /// state passed to SetNewDocumentState.
        /// </summary>
        public Dictionary<NewDocumentState, Image> DocumentStateImages = new Dictionary<NewDocumentState, Image>();

        /// <summary>
        /// Raised after an upload fails.
        /// </summary>
        public event EventHandler EnableContinueButton;

        /// <summary>
        /// Raised when a successful upload leaves DataListAdditions empty.
        /// </summary>
        public event EventHandler AllDocumentsComplete;

        /// <summary>
        /// Raised after each successful upload, and also on load when any document still lacks OCR.
        /// </summary>
        public event EventHandler DocumentUploaded;

        /// <summary>
        /// Raised from OnDocumentOcrComplete each time every row is found to be OCR complete.
        /// </summary>
        public event EventHandler AllDocumentsOcrComplete;

        /// <summary>
        /// Captured by the parameterless constructor and left null by the internal one. Upload
        /// callbacks and the OCR refresher receive it.
        /// </summary>
        private readonly TaskScheduler _scheduler;

        /// <summary>
        /// Sets where loading splits: rows up to this count get thumbnails while loading, and later
        /// rows get them in the background.
        /// </summary>
        private const int PreloadThumbnailCountMax = 20;

        /// <summary>
        /// Replaced for each background thumbnail batch, so CancelLoadThumbnails cancels only the
        /// latest batch.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Set to null by CleanUpTimer, which is why every other use checks it for null.
        /// </summary>
        private Timer _getOcrDataTimer;
        /// <summary>
        /// While this is null, PaintAnimatedCogsImages does nothing.
        /// </summary>
        public AnimatedGifImageHelper AnimatedCogsGifImageHelper;
        /// <summary>
        /// Keeps overlapping calls to PaintAnimatedCogsImages from fetching more than one frame.
        /// </summary>
        private bool _cogsTickInProgress;
        /// <summary>
        /// DrawCogsOnImage reads this frame whenever it is asked to paint cogs.
        /// </summary>
        private Image _cogsCurrentFrame;

        // For unit testing
        internal InTrayController(
            ISmartBillsHelper smartBillsHelper,
            IS3UploadOrchestratorFactory s3UploadOrchestratorFactory,
            Func<string, IHttpRestClient> createHttpClientFunc,
            IMessageBoxAlert messageBoxAlert,
            Func<IInTrayContext, IEnumerable<IDocument>, Action<IDocument>, TaskScheduler, IInTrayDocumentsDataRefresher> createDocumentRefresherFunc,
            ILogger logger = null)
        {
            _smartBillsHelper = smartBillsHelper;
            LoadDataOnBackgroundWorker = true;
            // Starts empty, so AddNewDocument and CompleteNewDocuments can use it right away.
            DataListAdditions = new BindingList<NewDocument>();
            _s3UploadOrchestratorFactory = s3UploadOrchestratorFactory;
            _createHttpClientFunc = createHttpClientFunc;
            _messageBoxAlert = messageBoxAlert;
            _createDocumentRefresherFunc = createDocumentRefresherFunc;

            _logger = logger ?? LogManager.GetCurrentClassLogger();

            // Created disabled. Only EnableOcrDataTimer starts it, and loading calls that. No
            // SynchronizingObject is set, so Elapsed is raised on a thread-pool thread.
            _getOcrDataTimer = new Timer { Enabled = false, Interval = 15000 };  // once per 15 second is frequent enough
            _getOcrDataTimer.Elapsed += OcrDataTimer_Elapsed;

            // An initial source lets CancelLoadThumbnails work before any background batch has
            // started.
            _cancellationTokenSource = new CancellationTokenSource();
        }

        // Call the main constructor
        public InTrayController() : this(
            new SmartBillsHelper(),
            new S3UploadOrchestratorFactory(),
            address => new HttpRestClient(address, null, null, TimeSpan.FromMinutes(10)),
            new MessageBoxAlert(),
            (c, d, f, s) => new InTrayDocumentsDataRefresher(c, d, f, s))
        {
            // FromCurrentSynchronizationContext throws if the current thread has no
            // synchronization context, so this constructor must run on the UI thread.
            _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// Holds files whose upload is pending or has ended in an error state. Successful entries
        /// leave it in OnSuccessUploadDocument; the rest leave in CompleteNewDocuments.
        /// </summary>
        public BindingList<NewDocument> DataListAdditions { get; set; }

        /// <summary>
        /// A direct cast, so it throws InvalidCastException if the base context is not an
        /// IInTrayContext.
        /// </summary>
        public new IInTrayContext Context => (IInTrayContext) base.Context;

        /// <summary>
        /// Builds the document list for the base class to load. Along the way it reports metadata
        /// or update errors, draws early thumbnails and starts the OCR timer.
        /// </summary>
        protected override IEnumerable<IDocument> GetDataObjectList()
        {
            var container = Context.GetCompositeObjectForUnlinkedDocuments();

            // A metadata error only stops the load when no documents came back. With some
            // documents, loading continues silently.
            if (container.ErrorGettingDocumentMetadata && !container.Documents.Any())
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.SmartBills_MetadataError_Message, Languages.SmartBills_MetadataError_Title, MessageBoxAlertButtons.Close, null, Languages.BaseUIViewForm_ButtonTextClose, null, null, null);
                // On this path the OCR timer is not enabled.
                return new List<IDocument>();
            }

            // An update error is reported, but the documents are still loaded.
            if (container.ErrorPreparingLatestDocuments == true)
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.SmartBills_UpdateError_Message, Languages.SmartBills_UpdateError_Title, MessageBoxAlertButtons.Close, null, Languages.BaseUIViewForm_ButtonTextClose, null, null, null);
            }

            // Drops documents whose status is "linked" and logs the time taken, then sorts newest
            // first.
            var documents = _logger.LogAction(() => container.Documents.Where(d => d.Status != "linked"), t => $"container.Documents = > {t}ms")
                                   .OrderByDescending(a => a.ReceivedOn).ToList();

            // Even without thumbnails, the timer is started so OCR progress is still tracked.
            if (_smartBillsHelper == null || !documents.Any())  // No need to get images
            {
                EnableOcrDataTimer();
                return documents;
            }

            // For the LiveServices, we can preload thumbnails because the cogs aren't local
            // For LiveComputing, defer until after OnAfterDataListLoaded, so that the remaining are all on a background thread
            var preloadThumbnailCount = (documents.Count <= PreloadThumbnailCountMax ? documents.Count : PreloadThumbnailCountMax);
            // Only the first preloadThumbnailCount URIs are requested. With 35 documents that is
            // 20, and with 7 it is 7.
            var images = _smartBillsHelper.GetImageThumbnails(documents.Take(preloadThumbnailCount).Select(a => a.ThumbnailUri).ToList());
            var index = 0;
            foreach (var document in documents)
            {
                // The index is counted from 1, so with a preload count of 20 exactly documents 1
                // to 20 can get a preloaded image.
                index++;
                Image image;
                if (index <= preloadThumbnailCount && images.TryGetValue(document.ThumbnailUri, out image) && image != null)
                {
                    // The image is padded onto a canvas without cogs, so every row is the same
                    // size.
                    document.SourceImage = DrawCogsOnImage(image, false);
                }
            }

            // This check runs over every loaded document, not only the preloaded ones.
            if (documents.Any(a => !InTrayDocumentsDataRefresher.IsDocumentOcrComplete(a)))
            {
                DocumentUploaded?.Invoke(this, new EventArgs());
            }

            EnableOcrDataTimer();

            return documents;
        }

        protected override void OnAfterDataListLoaded(UIDocumentList list)
        {
            // we've already preloaded the first PreloadThumbnailCountMax thumbnails
            // do the rest on a background thread to avoid UI lag
            if (list.Count > PreloadThumbnailCountMax)
            {
                // Inside this branch the list has more than 20 rows, so the count is always 20
                // here.
                var preloadThumbnailCount = (list.Count <= PreloadThumbnailCountMax ? list.Count : PreloadThumbnailCountMax);
                // TakeWhile stops at the first row with a null ThumbnailUri. If rows 21 to 30 are
                // present and row 25 has none, only rows 21 to 24 are queued.
                var thumbnailUriList = list.Skip(preloadThumbnailCount).TakeWhile(a => a.BusinessObject.ThumbnailUri != null).Select(a => a.BusinessObject.ThumbnailUri).ToList();

                // A fresh source keeps an earlier cancellation from blocking this batch.
                _cancellationTokenSource = new CancellationTokenSource();
                // Loading runs on the default scheduler, and each result comes back to
                // UpdateModelWithThumbnail on TaskSchedulerUI.
                _smartBillsHelper.LoadRemainingThumbnails(thumbnailUriList, TaskScheduler.Default, UpdateModelWithThumbnail, TaskSchedulerUI, _cancellationTokenSource);
            }
        }

        public void UpdateModelWithThumbnail(Task<Tuple<string, Image>> task)
        {
            if (task.IsCanceled)
                return; // don't try to access the result as it will throw an error
            if (DataList == null)
                return; // this has been destroyed (usually after user logout)

            var thumbnailUri = task.Result.Item1;
            var image = task.Result.Item2;
            // The first row with a matching thumbnail URI gets the image. A thumbnail with no
            // matching row is dropped.
            var uiDoc = DataList.FirstOrDefault(a => a.BusinessObject.ThumbnailUri == thumbnailUri);
            if (uiDoc != null)
            {
                uiDoc.SourceImage = image;    // NotifyPropertyChange is hooked up for this
            }
        }

        /// <summary>
        /// Cancels only the source of the most recent batch, or the constructor's source if no
        /// batch has started.
        /// </summary>
        public void CancelLoadThumbnails()
        {
            _cancellationTokenSource.Cancel();
            _logger.Information("CancelLoadThumbnails requested.");
        }

        /// <summary>
        /// The OCR ABN is tried first. If exactly one supplier matches and the search dialog
        /// returns an EntityInfo, the invoice view opens with that result, which does not carry the
        /// document. In every other case, including no ABN, zero or several suppliers, or a
        /// dismissed dialog, a new bill opens with the document attached.
        /// </summary>
        public void CreateNewBillWithAttachedDocument( UIDocument documentToAttach)
        {
            if (documentToAttach.OcrData?.Abn != null)
            {
                var supplierId = GetSupplierIdForOcrAbn(documentToAttach.OcrData.Abn);
                if (supplierId.HasValue)
                {
                    // Edit mode carries the matched supplier id into the search dialog.
                    var bill = new EntityInfo(null, null, EditMode.Edit, supplierId.GetValueOrDefault());
                    var offer = Context.Presenter.ShowUIViewDialog(UIViewType.ListSearchQuery, bill) as EntityInfo;
                    if (offer != null)
                    {
                        Context.Presenter.ShowUIView(UIViewType.AccountPayableInvoice, offer);
                        return;
                    }
                }
            }

            Context.Presenter.ShowUIView(UIViewType.AccountPayableInvoice, new EntityInfo(null, null, EditMode.AddNew, EnterPurchasesFormType.Bill, documentToAttach));
        }

        public void CreateNewSpendMoneyWithAttachedDocument(UIDocument documentToAttach)
        {
            var entityinfo = new EntityInfo(null, null, EditMode.AddNew, documentToAttach);
            Context.Presenter.ShowUIView(UIViewType.AccountPaySpendMoneyOut, entityinfo);
        }

        /// <summary>
        /// Reads every supplier card through the lookup. Spaces are stripped only from the stored
        /// ABN, so a stored "12 345 678 901" matches an OCR value of "12345678901".
        /// </summary>
        private int? GetSupplierIdForOcrAbn(string ocrAbn)
        {
            // Search for all suppliers with matching ABNs via the cards lookup
            var lookup = new CardLookupController();
            // The lookup gets this controller's context before its filter is set, and its DataList
            // is read after both steps.
            lookup.InitializeController(Context);

            lookup.SetFilterType(new CardLookupFilter
            {
                CardType = CardSearchType.Supplier,
                CardLookUpType = CardLookupSearchType.All
            });

            var suppliers = lookup.DataList
                                  .Where(x => x.Abn != null && x.Abn.Replace(" ", "") == ocrAbn)
                                  .ToList();
            // With two matching suppliers, or none, the caller falls back to a plain new bill.
            if (suppliers.Count() != 1)
                return null; // none found or more than one found - don't want to try to guess

            return suppliers.First().Id;
        }

        /// <summary>
        /// Must be paired with UnsubscribeNotificationHandlers, because the shared list keeps a
        /// reference to this controller.
        /// </summary>
        public void SubscribeNotificationHandlers()
        {
            UIContext.InTrayNotificationSubscribers.Add(this);
        }

        public void UnsubscribeNotificationHandlers()
        {
            UIContext.InTrayNotificationSubscribers.Remove(this);
        }

        /// <summary>
        /// Only three notification types change anything; all others are ignored. Nothing is done
        /// when there is no context.
        /// </summary>
        public void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details)
        {
            if (Context == null)
                return;

            switch (type)
            {
                case InTrayNotificationType.LinkedToNewTransaction:
                    // The id comes from DocumentUid first and falls back to the nested document's
                    // DocumentId. Null details give no id.
                    var documentId = details?.DocumentUid ?? details?.Document?.DocumentId;
                    if (!string.IsNullOrEmpty(documentId))
                    {
                        // Only the local row is removed here; nothing is reloaded.
                        DataList.RemoveDocument(documentId);
                        return;
                    }

                    break;

                case InTrayNotificationType.FlushCache:
                case InTrayNotificationType.NewDocument:
                    // Both types fall through to the same background reset of the data.
                    InvokeBackgroundResetData();
                    break;
            }
        }

        public void SetThumbnailNotifier(Action notifier)
        {
        }

        //this is invoked by the UI and can be invoked multiple times at the same time for multi-select, each of which IS DIFFERENT from the one that was there before
        public void AddNewDocument(string fileName, byte[] sourceFileContent = null)
        {
            // The document starts as Uploading, and validation may replace that state. It is added
            // to DataListAdditions before the upload begins, so it shows while the upload runs.
            var document = new NewDocument(NewDocumentState.Uploading, fileName, sourceFileContent, ProductProfile);
            ValidateDocumentAndSetNewDocumentState(document);
            DataListAdditions.Add(document);
            var s3Orchestrator = _s3UploadOrchestratorFactory.GetOrchestrator(Context, document, _createHttpClientFunc, OnSuccessUploadDocument, OnFailedUploadDocument, _scheduler);
            // The returned task is not awaited, so this method returns at once. Results arrive
            // through OnSuccessUploadDocument or OnFailedUploadDocument, using the scheduler
            // captured at construction.
            s3Orchestrator.UploadFileToTrinityViaS3Async();
        }


        /// <summary>
        /// The checks run in order and the first match wins. Missing content becomes Error and
        /// zero-length content becomes Empty, both showing the ErrorRetry image. A file of
        /// 10,485,761 bytes is TooLarge, while exactly 10,485,760 bytes passes. The extension is
        /// lower-cased, so "scan.PDF" passes; "notes.docx" and a name with no extension give
        /// DocumentType.
        /// </summary>
        private void ValidateDocumentAndSetNewDocumentState(NewDocument newDocument)
        {
            // Constants
            string[] supportedFileTypes = { ".pdf", ".jpg", ".jpeg", ".png", ".tiff", ".tif" };
            var extension = Path.GetExtension(newDocument.FileName);

            if (newDocument.SourceFile == null)
            {
                newDocument.DocumentState = NewDocumentState.Error;
                newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.ErrorRetry];
            }
            else if (newDocument.SourceFile.Length < 1)
            {
                newDocument.DocumentState = NewDocumentState.Empty;
                newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.ErrorRetry];
            }
            else if (newDocument.SourceFile.Length > 10485760)
            {
                newDocument.DocumentState = NewDocumentState.TooLarge;
                newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.TooLarge];
            }
            else if (extension == null || !supportedFileTypes.Contains(extension.ToLower()))
            {
                newDocument.DocumentState = NewDocumentState.DocumentType;
                newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.DocumentType];
            }
            else
            {
                newDocument.DocumentState = NewDocumentState.Uploading;
                newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.Uploading];
            }
        }

        /// <summary>
        /// Keeps the state and its image in step. It throws if DocumentStateImages lacks the state.
        /// </summary>
        private void SetNewDocumentState(NewDocument newDocument, NewDocumentState documentState)
        {
            newDocument.DocumentState = documentState;
            newDocument.DocumentStateImage = DocumentStateImages[documentState];
        }

        /// <summary>
        /// First, each Complete addition gets a placeholder row at the top, unless a row of the
        /// same name exists, and is marked Closing. Then every entry that is not Uploading is
        /// removed. For example, [Complete, Uploading, TooLarge, ErrorRetry] leaves only the
        /// Uploading entry.
        /// </summary>
        public void CompleteNewDocuments()
        {
            // clean up the successful ones
            foreach (var newDocument in DataListAdditions.Where(a => a.DocumentState == NewDocumentState.Complete))
            {
                var createDocument = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<IDocument>.NewInstance();
                createDocument.FileName = newDocument.FileName;

                // we need a receivedOn date initialized before we can call ConstructUIModel
                // otherwise we might have a stale date for this received document that can be used in InsertNewRows
                // to generate a new row for the same document that cannot be loaded.
                createDocument.ReceivedOn = DateUtility.NowForClient();

                // The placeholder has only a file name and received date set.
                var newUiDoc = ConstructUIModel<IDocument, UIDocument>(createDocument);

                // Rows are matched by name, so a second "invoice.pdf" is not inserted.
                if (!DataList.Any(a => a.Name.Equals(newUiDoc.Name)))
                {
                    DataList.Insert(0, newUiDoc);
                }
                newDocument.DocumentState = NewDocumentState.Closing;
            }
            // ToList copies the matches first, so removing entries does not disturb the
            // enumeration.
            foreach (var newDocument in DataListAdditions.Where(a => a.DocumentState == NewDocumentState.Closing || (a.DocumentState != NewDocumentState.Complete && a.DocumentState != NewDocumentState.Uploading)).ToList())
            {
                DataListAdditions.Remove(newDocument);
            }
        }

        /// <summary>
        /// Moves a successful upload from DataListAdditions into DataList. It then links the
        /// document, or falls back to a full reset if that fails.
        /// </summary>
        private void OnSuccessUploadDocument(IDocument document, NewDocument newDocument)
        {
            //document.SourceImage is used in InTrayRow.BindToObject so we need it set
            document.SourceImage = _smartBillsHelper.GetImageThumbnails(new[] { document.ThumbnailUri })[document.ThumbnailUri];

            // The thumbnail must already be set at this point, as the comment above says.
            var uiDoc = ConstructUIModel<IDocument, UIDocument>(document);

            if (!DataList.Any(a => a.Name.Equals(uiDoc.Name)))
            {
                DataList.Insert(0, uiDoc);
            }

            // A failed entry stays in DataListAdditions in ErrorRetry, so AllDocumentsComplete
            // does not fire until CompleteNewDocuments removes it.
            DataListAdditions.Remove(newDocument);
            if (DataListAdditions.Count == 0)
            {
                AllDocumentsComplete?.Invoke(this, new EventArgs());
            }

            // this has to be after the list reconstructions (triggered by the property set of AllDocumentsComplete above) otherwise
            // it'll not find a match in the existing data rows
            try
            {
                // Guid.Parse throws FormatException on a malformed id. That, or any failure to
                // insert, falls back to a full background reset.
                Context.InsertLinkedDocument(Guid.Parse(uiDoc.DocumentId));
            }
            catch (Exception)
            {

                InvokeBackgroundResetData();
            }

            // Raised whether linking succeeded or the data was reset.
            DocumentUploaded?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Only a document still in Uploading moves to ErrorRetry. A state set by validation, such
        /// as TooLarge, is kept, so the row keeps its specific reason.
        /// </summary>
        private void OnFailedUploadDocument(NewDocument newDocument)
        {
            if (newDocument.DocumentState == NewDocumentState.Uploading)
            {
                SetNewDocumentState(newDocument, NewDocumentState.ErrorRetry);
            }

            EnableContinueButton?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns null for a missing file. Passed to AddNewDocument, that null makes validation
        /// mark the document Error.
        /// </summary>
        public byte[] GetSourceFileContent(string fileName)
        {
            if (File.Exists(fileName))
            {
                return File.ReadAllBytes(fileName);
            }

            return null;
        }

        /// <summary>
        /// The server deletes first, and the row is removed only if that succeeds. When the caught
        /// exception type is thrown, the row stays, a warning appears only for the linked-document
        /// code, and the data is reset. Other exception types propagate.
        /// </summary>
        public void DeleteDocument(string documentId)
        {
            try
            {
                Context.DeleteDocument(documentId);
                DataList.RemoveDocument(documentId);
            }
            catch (HuxleyApplicationException exception)
            {
                var code = exception.ExceptionCode;
                if (code == HuxleyApplicationExceptionCode.InTrayLinkedDocumentCannotBeDeleted)
                {
                    _messageBoxAlert.Show(MessageBoxAlertType.Warning,Languages.SmartBills_TrinityDeleteError_Message,Languages.SmartBills_TrinityDeleteError_Title, MessageBoxAlertButtons.Close,null,Languages.MessageBoxAlert_Close);
                }

                InvokeBackgroundResetData();
            }
        }

        public void LinkToExistingBusinessEvent(UIDocument selectedDocument)
        {
            // The dialog result is not used here.
            Context.Presenter.ShowUIViewDialog(UIViewType.InTrayLinkToExisting, new EntityInfo(null, null, EditMode.AddNew, selectedDocument)); 
        }

        public void LinkToExistingSpendMoney(UIDocument selectedDocument)
        {
            // The dialog result is not used here.
            Context.Presenter.ShowUIViewDialog(UIViewType.InTrayLinkToExistingSpendMoney, new EntityInfo(null, null, EditMode.AddNew, selectedDocument));
        }

        #region Timer code

        // These internal methods are used by unit tests to verify that we're correctly
        // enabling the timer (but of course the Timer can't really be deterministically
        // tested itself)

        internal bool IsGetOcrDataTimerEnabled => _getOcrDataTimer != null && _getOcrDataTimer.Enabled;

        /// <summary>
        /// Does nothing after CleanUpTimer.
        /// </summary>
        internal void EnableOcrDataTimer()
        {
            if (_getOcrDataTimer != null)
            {
                _getOcrDataTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Each tick builds a new refresher over the current business objects and starts its check
        /// without awaiting it. Only CleanUpTimer stops the ticks.
        /// </summary>
        private void OcrDataTimer_Elapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            if (DataList == null)
                return;
            
            _createDocumentRefresherFunc(Context, DataList.Select(a => a.BusinessObject), OnDocumentOcrComplete, _scheduler)
                .CheckForUpdatesAsync();
        }

        /// <summary>
        /// Swaps in the refreshed document for its row, redraws the thumbnail without cogs, and
        /// raises AllDocumentsOcrComplete once no row is still waiting.
        /// </summary>
        private void OnDocumentOcrComplete(IDocument document)
        {
            // Rows sharing a name are told apart by document id.
            var uiDoc = DataList.FirstOrDefault(a => a.Name == document.Name && a.BusinessObject.DocumentId == document.DocumentId);
            if (uiDoc != null)
            {
                // Copying the row's current image onto the incoming document keeps the thumbnail
                // when injection replaces the business object.
                document.SourceImage = uiDoc.BusinessObject.SourceImage;
                uiDoc.InjectBusinessObject(document);
                // Recognition is finished, so the thumbnail is redrawn without cogs, from the
                // row's own image when the document has none yet.
                var image = document.SourceImage ?? uiDoc.SourceImage;
                if (image != null)
                    uiDoc.DisplayThumbnailImage = DrawCogsOnImage(image, false);
            }

            // This runs after every update, so the event can fire more than once while all rows
            // stay complete.
            if (DataList.All(a => InTrayDocumentsDataRefresher.IsDocumentOcrComplete(a.BusinessObject)))
                OnAllDocumentsOcrComplete();
        }

        private void OnAllDocumentsOcrComplete()
        {
            AllDocumentsOcrComplete?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Gives false on an empty list.
        /// </summary>
        public bool AreAnyDocumentsOutForOcr() => DataList.Any(a => !InTrayDocumentsDataRefresher.IsDocumentOcrComplete(a.BusinessObject));

        /// <summary>
        /// Must be called at most once. The second line would throw on the null field left by the
        /// first call.
        /// </summary>
        public void CleanUpTimer()
        {
            _getOcrDataTimer.Enabled = false;
            _getOcrDataTimer.Dispose();
            _getOcrDataTimer = null;
        }
        #endregion

        public string GetUniqueEmailAddress()
        {
            // Passes straight through to the context.
            return Context.GetUniqueEmailAddress();
        }

        public string RegenerateUniqueEmailAddress()
        {
            // Passes straight through to the context.
            return Context.RegenerateUniqueEmailAddress();
        }
        
        /// <summary>
        /// Advances the cogs animation one frame per call and repaints every row still waiting for
        /// OCR.
        /// </summary>
        public void PaintAnimatedCogsImages()
        {
            // Cheap and nasty - write back the current frame of the animated cogs over the top of existing rows

            if (!_cogsTickInProgress && AnimatedCogsGifImageHelper != null && DataList != null)
            {
                // This may be called multiple times - only want to use next frame once per frame ;-)
                _cogsTickInProgress = true;
                // Stored in the field so that DrawCogsOnImage can read it during this pass.
                _cogsCurrentFrame = AnimatedCogsGifImageHelper.GetNextFrame();

                foreach (var uiDoc in DataList.Where(a => !InTrayDocumentsDataRefresher.IsDocumentOcrComplete(a.BusinessObject)))
                {
                    // break ends the whole pass, so rows after the first one without an image are
                    // not repainted on this call.
                    if (uiDoc.SourceImage == null) // This can happen if Preview hasn't called OnBeforeDataListLoaded yet so the source image hasn't been loaded)
                        break;

                    // Paint the cogs/version thus ensuring that paint never happens so quickly that the next step in the sequence doesn't get painted
                    uiDoc.DisplayThumbnailImage = DrawCogsOnImage(uiDoc.SourceImage, true);
                } 
                
                _cogsTickInProgress = false;
            }
        }

        /// <summary>
        /// Draws on a new bitmap, which the caller owns, and leaves the original image untouched.
        /// The cogs frame is drawn unscaled at the canvas origin, over the top-left margin.
        /// </summary>
        private Image DrawCogsOnImage(Image originalThumbnailImage, bool paintTheCogs)
        {
            // Make a canvas to draw on that will always be same size, no matter which original image thumbnail we're using
            var canvasImage = new Bitmap(originalThumbnailImage.Width + TopOffset * 2, originalThumbnailImage.Height + TopOffset * 2);
            var g = Graphics.FromImage(canvasImage);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            // Draw this document's thumbnail image first
            g.DrawImage(originalThumbnailImage, LeftOffset, TopOffset, originalThumbnailImage.Width, originalThumbnailImage.Height);

            // Now draw the current cogs frame over the top
            if (paintTheCogs)
            {
                // Reads _cogsCurrentFrame, so a cogs frame must have been fetched before any call
                // that paints cogs.
                g.DrawImage(_cogsCurrentFrame, new Point(0, 0));
            }
            g.Flush();
            g.Dispose();
            
            return canvasImage;
        }

        /// <summary>
        /// Runs the base setup first, then clears the validator on entity lists. Other model lists
        /// are left as the base set them.
        /// </summary>
        protected override void SetupUIModel(IUIModelList modelList)
        {
            base.SetupUIModel(modelList);
            if (modelList is IUIEntityList entityList)
            {
                entityList.SetValidator(null);
            }
        }
    }
}
