/*
 * Lists the documents attached to the relationship and identity held in the EntInfo parameters,
 * and lets the user upload or delete them. GetDataObjectList reads the documents newest first and
 * puts framed thumbnails on at most the first twenty. OnAfterDataListLoaded then queues the rest
 * for background loading, and CancelLoadThumbnails can cancel that load. AddNewDocument validates
 * each file, keeps it in AttachmentsToUpload and hands it to an upload orchestrator. The
 * orchestrator's success or failure callback then moves it into DataList or marks it failed.
 * DocumentStateImages must hold the needed state images before any upload, since its indexer
 * throws on a missing key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Interface;
using VALNEVIK.Huxley.ApplicationServices.Attachment;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.InTray;
using VALNEVIK.Huxley.UI.Controllers.Utils.Controller;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Attachments;
public class AttachmentsController : BaseControllerBusinessObject<IAttachmentService, IDocument, IDocument, UIDocumentList, UIDocument>
{
    /// <summary>
    /// Padding in pixels added on each side of a preloaded thumbnail by DrawThumbnailImage.
    /// </summary>
    internal const int LeftOffset = 6;
    internal const int TopOffset = 6;
    public event EventHandler? EnableContinueButton;
    public event EventHandler? AllDocumentsComplete;
    public event EventHandler? DocumentUploaded;
    public event EventHandler? GreyOutAddDocumentsButton;

    private readonly ISmartBillsHelper _smartBillsHelper;
    private readonly IMessageBoxAlert _messageBoxAlert;
    private readonly IAttachmentUploadOrchestratorFactory _attachmentUploadOrchestratorFactory;
    private readonly ILogger _logger;
    private readonly TaskScheduler _scheduler;
    /// <summary>
    /// Upper bound on thumbnails fetched synchronously while the list loads; the rest load in the
    /// background.
    /// </summary>
    private const int PreloadThumbnailCountMax = 20;
    
    public Dictionary<NewDocumentState, Image?> DocumentStateImages = new();
    public AnimatedGifImageHelper? AnimatedCogsGifImageHelper;

    /// <summary>
    /// Replaced on each background thumbnail load, so a cancel reaches only the latest load.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;

    internal AttachmentsController(
        ISmartBillsHelper smartBillsHelper,
        IAttachmentUploadOrchestratorFactory attachmentUploadOrchestratorFactory,
        IMessageBoxAlert messageBoxAlert,
        ILogger? logger = null)
    {
        _smartBillsHelper = smartBillsHelper;
        LoadDataOnBackgroundWorker = true;
        AttachmentsToUpload = new BindingList<NewDocument>();
        _attachmentUploadOrchestratorFactory = attachmentUploadOrchestratorFactory;
        _messageBoxAlert = messageBoxAlert;
        _logger = logger ??
                  LogManager.GetCurrentClassLogger();
        _cancellationTokenSource = new CancellationTokenSource();
    }

    public AttachmentsController() : this(
        new SmartBillsHelper(),
        new AttachmentUploadOrchestratorFactory(),
        new MessageBoxAlert())
    {
        // FromCurrentSynchronizationContext throws when no synchronization context exists, so this
        // constructor must run on the UI thread; the scheduler is later given to each upload
        // orchestrator.
        _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
    }

    public TaskScheduler? TaskSchedulerUI { get; set; }
    public BindingList<NewDocument> AttachmentsToUpload { get; set; }
    /// <summary>
    /// A new instance is built on every read from the current EntInfo parameters.
    /// </summary>
    public AttachmentRelationship Relationship => new()
    {
        Key = EntInfo.GetParameter<string>((int)QueryParameter.Relationship),
        Value = EntInfo.GetParameter<string>((int)QueryParameter.Identity)
    };

    /// <summary>
    /// The cast throws if the base context is not an IAttachmentContext.
    /// </summary>
    public new IAttachmentContext Context => (IAttachmentContext)base.Context;

    protected override IEnumerable<IDocument> GetDataObjectList()
    {
        // Without parameters there is no relationship to query, so an empty list is shown.
        if (EntInfo.Parameters == null)
        {
            return new List<IDocument>();
        }

        var container = Context.Documents(new AttachmentRelationship
        {
            Key = EntInfo.GetParameter<string>((int)QueryParameter.Relationship),
            Value = EntInfo.GetParameter<string>((int)QueryParameter.Identity)
        });

        // The event is raised only when someone has subscribed and the service reports itself
        // down.
        if (GreyOutAddDocumentsButton != null && !Context.IsAlexServiceUp())
        {
            GreyOutAddDocumentsButton(this, new EventArgs());
        }

        // A metadata error alone does not stop loading: the error box and empty list appear only
        // when no documents came back either.
        if (container.ErrorGettingDocumentMetadata && !container.Documents.Any())
        {
            _messageBoxAlert.Show(VALNEVIK.Huxley.UI.Utilities.MessageBoxAlertType.Common, Languages.SmartBills_MetadataError_Message, Languages.SmartBills_MetadataError_Title, VALNEVIK.Huxley.UI.Utilities.MessageBoxAlertButtons.OK, null, Languages.BaseUIViewForm_ButtonTextClose, null, (IWin32Window)null);
            return new List<IDocument>();
        }

        var documents = _logger
            .LogAction(() => container.Documents, t => $"container.Documents = > {t}ms")
            .OrderByDescending(a => a.ReceivedOn)
            .ToList();

        // Same as Math.Min(count, 20): 35 documents give 20, 7 give 7.
        var loadThumbnailsCount = documents.Count <= PreloadThumbnailCountMax ? documents.Count : PreloadThumbnailCountMax;
        
        var uriThumbnailList = documents.Take(loadThumbnailsCount).Select(a => a.ThumbnailUri).ToList();      
        
        // The result is keyed by thumbnail URI; a URI may be missing or map to null, and that
        // document then keeps no image.
        var thumbnailList = _smartBillsHelper.GetImageThumbnails(uriThumbnailList);
        
        var i=0;
        
        foreach (var document in documents)
        {
            // i is 1-based, so documents 1 through loadThumbnailsCount get an image and the rest
            // are left for OnAfterDataListLoaded.
            i++;
            if (i <= loadThumbnailsCount && thumbnailList.TryGetValue(document.ThumbnailUri, out var image) && image != null)
            {
                document.SourceImage = DrawThumbnailImage(image);
            }
        }
        
        return documents;
    }

    public bool IsAlexServiceUp()
    {
        return Context.IsAlexServiceUp();
    }

    private static Image DrawThumbnailImage(Image originalThumbnailImage)
    {

        // The canvas is 12 pixels wider and taller than the source, for example 100x140 becomes
        // 112x152, and the image is drawn at (6,6), leaving an empty 6-pixel border. The returned
        // bitmap belongs to the caller.
        Bitmap canvas = new Bitmap(originalThumbnailImage.Width + LeftOffset * 2, originalThumbnailImage.Height + TopOffset * 2);
        Graphics graphics = Graphics.FromImage(canvas);

        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
        graphics.DrawImage(originalThumbnailImage, LeftOffset, TopOffset, originalThumbnailImage.Width, originalThumbnailImage.Height);
        graphics.Flush();
        graphics.Dispose();

        return canvas;
    }

    protected override void OnAfterDataListLoaded(UIDocumentList list)
    {
        // With 20 or fewer documents every thumbnail was already requested in GetDataObjectList.
        if (list.Count <= PreloadThumbnailCountMax)
        {
            return;
        }

        // Past the early return this is always PreloadThumbnailCountMax, so the first 20 are
        // skipped.
        var loadThumbnailsCount = list.Count <= PreloadThumbnailCountMax ? list.Count : PreloadThumbnailCountMax;
        // TakeWhile stops at the first document with no thumbnail URI, so documents after it are
        // not queued.
        var uriThumbnailList = list.Skip(loadThumbnailsCount).TakeWhile(a => a.BusinessObject.ThumbnailUri != null).Select(a => a.BusinessObject.ThumbnailUri).ToList();
        
        _cancellationTokenSource = new CancellationTokenSource();

        // Background fetching runs on the default pool scheduler, with TaskSchedulerUI and
        // UpdateModelWithThumbnail passed for delivering each result.
        _smartBillsHelper.LoadRemainingThumbnails(
            uriThumbnailList, 
            TaskScheduler.Default, 
            UpdateModelWithThumbnail, 
            TaskSchedulerUI, _cancellationTokenSource);
    }
    
    public void UpdateModelWithThumbnail(Task<Tuple<string, Image?>> task)
    {
        // Cancelled loads, and results arriving before DataList exists, are dropped.
        if (task.IsCanceled)
        {
            return;
        }

        if (DataList == null)
        {
            return;
        }
        var thumbnailUri = task.Result.Item1;
        var sourceImage = task.Result.Item2;
        // Only the first list entry with that URI receives the image, which is assigned as
        // delivered, without the border DrawThumbnailImage adds.
        var document = DataList.FirstOrDefault(a => a.BusinessObject.ThumbnailUri == thumbnailUri);
        if (document != null)
        {
            document.SourceImage = sourceImage;
        }
    }

    public void NotifyListeners()
    {
        // Publishes the current DataList count, so call it only after DataList has been changed.
        UIContext.FireInTrayNotification(InTrayNotificationType.DocumentCountChanged, new InTrayNotification { Count = DataList.Count, Relationship = Relationship });
    }

    public void AddNewDocument(string fileName, byte[]? sourceFileContent = null)
    {
        // The document enters AttachmentsToUpload even when validation fails, so failed files stay
        // visible with their state image.
        var newDocument = new NewDocument(NewDocumentState.InProgress, fileName, sourceFileContent, ProductProfile);

        ValidateDocumentAndSetNewDocumentState(newDocument);

        AttachmentsToUpload.Add(newDocument);

        var orchestrator = _attachmentUploadOrchestratorFactory.GetOrchestrator(Context, newDocument, OnSuccessUploadDocument, OnFailedUploadDocument, _scheduler);

        // The orchestrator is created first, but with no parameters there is no relationship to
        // upload against, so nothing is sent.
        if (EntInfo.Parameters == null)
        {
            return;
        }

        // Null content is sent as an empty Base64 string.
        orchestrator.UploadFileAsync(fileName, Convert.ToBase64String(sourceFileContent ?? Array.Empty<byte>()), new AttachmentRelationship
        {
            Key = EntInfo.GetParameter<string>((int)QueryParameter.Relationship),
            Value = EntInfo.GetParameter<string>((int)QueryParameter.Identity)
        });
    }

    private void ValidateDocumentAndSetNewDocumentState(NewDocument newDocument)
    {
        // The checks run in order and the first match wins. A 12 MB .txt file reports
        // FileExceedsMaxSize, not InvalidFileType. "Scan.PDF" of 2 MB passes, because the
        // extension is lowercased.
        string[] ValidFileExtensions = { ".pdf", ".jpg", ".jpeg", ".png", ".tiff", ".tif" };
        // The limit is inclusive: exactly 10485760 bytes passes, one more byte fails.
        const int MAXFILESIZE = 10485760; //10 * 1024 * 1024 = 10 Mb

        var fileType = Path.GetExtension(newDocument.FileName);

        // GetSourceFileContent returns null for a missing file, which lands here.
        if (newDocument.SourceFile == null)
        {
            newDocument.DocumentState = NewDocumentState.UnrecognisedFormat;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.Failed];
        }
        else if (newDocument.SourceFile.Length < 1)
        {
            newDocument.DocumentState = NewDocumentState.EmptyFile;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.Failed];
        }
        else if (newDocument.SourceFile.Length > MAXFILESIZE)
        {
            newDocument.DocumentState = NewDocumentState.FileExceedsMaxSize;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.FileExceedsMaxSize];
        }
        else if (fileType == null || !ValidFileExtensions.Contains(fileType.ToLower()))
        {
            newDocument.DocumentState = NewDocumentState.InvalidFileType;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.InvalidFileType];
        }
        else
        {
            newDocument.DocumentState = NewDocumentState.InProgress;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.InProgress];
        }
    }

    private IDoInTrayUnlink? InTrayUnlinker => EntInfo.GetParameter<IDoInTrayUnlink>((int)QueryParameter.InTrayLinkRemover);
    /// <summary>
    /// False both when no unlinker was passed in the parameters and when the unlink itself fails.
    /// </summary>
    private bool InTrayUnlink(ILinkedDocument linkedDocument)
        => InTrayUnlinker?.DoUnlink(linkedDocument) == true;

    public void DeleteDocument(string documentId)
    {
        try
        {
            var document = DataList
                .AsEnumerable()
                .FirstOrDefault(d => d.DocumentId == documentId);

            // An unknown id is ignored without notification.
            if (document == null)
            {
                return;
            }
            
            // A document linked from the in-tray carries an "inTrayId" relationship; it is
            // unlinked rather than deleted, and its value must parse as a GUID.
            var linkedDocumentId = document.Source?.Relationships
                ?.FirstOrDefault(r => r.Key == "inTrayId")?.Value;
            
            var originalFileSize = document.Source?.OriginalFileSize;
            var fileType = Path.GetExtension(document.FileName);
            var removedId = "";
            // An unlinked document is deleted on the server before it is removed locally.
            if (string.IsNullOrEmpty(linkedDocumentId))
            {
                Context.DeleteDocument(documentId);
                DataList.RemoveDocument(documentId);
                
                removedId = documentId;
            }
            else
            {
                var linkedDocument = ARLiveDynamicType<ILinkedDocument>.NewInstance();
                linkedDocument.DocumentId = Guid.Parse(linkedDocumentId);
                linkedDocument.Document = document.Source;

                // A failed unlink leaves the list unchanged and raises no notification.
                if (!InTrayUnlink(linkedDocument))
                {
                    return;
                }
                
                DataList.RemoveDocument(documentId);
                
                // The notification for a linked document carries the in-tray id, not the document
                // id.
                removedId = linkedDocumentId;
            }

            UIContext.FireInTrayNotification(InTrayNotificationType.DocumentDeleted, new InTrayNotification { DocumentUid = removedId, Relationship = Relationship, FileSize = originalFileSize, FileType = fileType });
            
            NotifyListeners();
        }
        catch (HuxleyApplicationException ex)
        {
            // Only this error code shows a message, but every caught error reloads the data so the
            // list matches the server again.
            if (ex.ExceptionCode == ExceptionCodes.TrinityUploadError)
            {
                _messageBoxAlert.Show(VALNEVIK.Huxley.UI.Utilities.MessageBoxAlertType.Error, Languages.SmartBills_TrinityDeleteError_Message, Languages.SmartBills_TrinityDeleteError_Title, VALNEVIK.Huxley.UI.Utilities.MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close, null, (IWin32Window)null);
            }

            InvokeBackgroundResetData();
        }
    }

    private void OnSuccessUploadDocument(IDocument document, NewDocument newDocument)
    {
        // The thumbnail is fetched synchronously for the one new document and stored without a
        // border.
        document.SourceImage = _smartBillsHelper.GetImageThumbnails(new[] { document.ThumbnailUri })[document.ThumbnailUri];
        var originalFileSize = document.OriginalFileSize;
        var fileType = Path.GetExtension(document.FileName);
        var uiModel = ConstructUIModel<IDocument, UIDocument>(document);
        // Replaces any relationships on the source with the current one, as DeleteDocument reads
        // them later.
        uiModel.Source.Relationships = new[] { Relationship };
        // Inserted at the top to keep the newest-first order of GetDataObjectList.
        DataList.Insert(0, uiModel);
        AttachmentsToUpload.Remove(newDocument);
        // AllDocumentsComplete is raised before DocumentUploaded when the last pending upload
        // finishes.
        if (AttachmentsToUpload.Count == 0)
        {
            AllDocumentsComplete?.Invoke(this, new EventArgs());
        }

        DocumentUploaded?.Invoke(this, new EventArgs());
        UIContext.FireInTrayNotification(InTrayNotificationType.DocumentUploaded, new InTrayNotification { Document = document, Relationship = Relationship, FileSize = originalFileSize, FileType = fileType });
        NotifyListeners();
    }

    private void OnFailedUploadDocument(NewDocument newDocument)
    {
        // Validation states such as InvalidFileType are kept along with their own images; only an
        // upload still in progress becomes Failed.
        if (newDocument.DocumentState == NewDocumentState.InProgress)
        {
            newDocument.DocumentState = NewDocumentState.Failed;
            newDocument.DocumentStateImage = DocumentStateImages[NewDocumentState.Failed];
        }
     
        UIContext.FireDocumentStateNotification(newDocument.DocumentState);

        EnableContinueButton?.Invoke(this, new EventArgs());
    }

    public void CompleteNewDocuments()
    {
        // Each completed upload gets a placeholder document with its file name and the client
        // time, added only if no entry already has the same Name.
        foreach (var newDocument in AttachmentsToUpload.Where(a => a.DocumentState == NewDocumentState.Completed))
        {
            var newDocumentModel = ARLiveDynamicType<IDocument>.NewInstance();
            newDocumentModel.FileName = newDocument.FileName;
            newDocumentModel.ReceivedOn = DateUtility.NowForClient();
            var newUiDoc = ConstructUIModel<IDocument, UIDocument>(newDocumentModel);
            if (!DataList.Any(a => a.Name.Equals(newUiDoc.Name)))
            {
                DataList.Insert(0, newUiDoc);
            }

            newDocument.DocumentState = NewDocumentState.ToBeRemoved;
        }

        // ToList copies the selection first, because removing from the BindingList while
        // enumerating it would throw. Afterwards only InProgress and Completed documents remain;
        // ToBeRemoved and every failure state are dropped.
        foreach (var document in AttachmentsToUpload.Where(a => a.DocumentState == NewDocumentState.ToBeRemoved || (a.DocumentState != NewDocumentState.Completed && a.DocumentState != NewDocumentState.InProgress)).ToList())
        {
            AttachmentsToUpload.Remove(document);
        }

        
        NotifyListeners();
    }

    public void CancelLoadThumbnails()
    {
        _cancellationTokenSource.Cancel();
        _logger.Information("CancelLoadThumbnails requested.");
    }

    public byte[]? GetSourceFileContent(string? fileName)
    {
        byte[]? fileBytes = null;

        // File.Exists returns false for a null or empty name, so the result is null rather than an
        // exception.
        if (File.Exists(fileName))
        {
            fileBytes = File.ReadAllBytes(fileName);
        }

        return fileBytes;
    }

    protected override void SetupUIModel(IUIModelList modelList)
    {
        base.SetupUIModel(modelList);

        // Only entity lists are changed: their validator is set to null, and other list kinds keep
        // the base setup.
        switch (modelList)
        {
            case IUIEntityList collection:
                collection.SetValidator(null);
                break;
        }
    }
}
