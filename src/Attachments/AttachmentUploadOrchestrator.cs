/*
 * Uploads one file in the background through the attachment context, maps the returned upload info
 * to an in-tray document, then reports success or failure through callbacks run on the supplied
 * scheduler. UploadFileAsync starts the work via UploadFile, which returns null instead of a task
 * unless the upload info is in the Ready state; in that case the failure callback runs at once on
 * the calling thread. OrchestrateUpload stores the mapped document in _result, which the
 * continuation reads after the task completes. Exceptions thrown by either callback are caught and
 * logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using NewDocument = VALNEVIK.Huxley.UI.Model.Facades.InTray.NewDocument;


namespace VALNEVIK.Huxley.UI.Controllers.Attachments
{
    public class AttachmentUploadOrchestrator : IAttachmentUploadOrchestrator
    {
        private readonly IAttachmentContext _context;
        /// <summary>
        /// Set on the worker task by OrchestrateUpload and read by the continuation only after that
        /// task has finished.
        /// </summary>
        private IDocument _result;
        private readonly Action<IDocument, NewDocument> _upDateUiOnEndFunc;
        private readonly Action< NewDocument> _upDateUiOnFailFunc;
        private readonly TaskScheduler _scheduler;
        private readonly NewDocument _uploadInfo;

        public AttachmentUploadOrchestrator(IAttachmentContext context, NewDocument uploadInfo, Action<IDocument, NewDocument> upDateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler)
        {
            _context = context;
            _uploadInfo = uploadInfo;
            _upDateUiOnEndFunc = upDateUiOnEndFunc;
            _upDateUiOnFailFunc = upDateUiOnFailFunc;
            _scheduler = scheduler;
        }

        public void UploadFileAsync(string fileName, string fileContent, AttachmentRelationship attachmentRelationship)
        {
            var task = UploadFile(fileName, fileContent, attachmentRelationship);
            // Passing _scheduler makes both callbacks run on that scheduler instead of the worker
            // thread; the null-conditional skips registration when no task was started.
            task?.ContinueWith(t =>
            {
                try
                {
                    // An exception from UploadDocument or from the mapping faults the task and
                    // routes control here to logging and the failure callback.
                    if (!t.IsFaulted && t.Exception == null)
                    {
                        _upDateUiOnEndFunc(_result, _uploadInfo);
                    }
                    else
                    {
                        Log(t.Exception);

                        _upDateUiOnFailFunc(_uploadInfo);
                    }
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }, _scheduler);
            if (task == null)
            {
                try
                {
                    _upDateUiOnFailFunc(_uploadInfo);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
        }

        private Task UploadFile(string fileName, string fileContent, AttachmentRelationship attachmentRelationship)
        {
            if (_uploadInfo.DocumentState != NewDocumentState.Ready) return null;
            var task = Task.Factory.StartNew(() => OrchestrateUpload(fileName, fileContent, attachmentRelationship));

            return task;
        }

        internal void OrchestrateUpload(string fileName, string fileContent, AttachmentRelationship attachmentRelationship)
        {
            // Takes the text after the last dot; a name without a dot, such as "scan", yields the
            // whole name.
            var fileExtension = fileName.Split('.').Last();
            // Known extensions become MIME types, e.g. "Photo.JPG" gives "image/jpg"; any other
            // extension falls through and is sent as the content type in its original case.
            switch (fileExtension.ToLower())
            {
                case "pdf":
                    fileExtension = "application/pdf";
                    break;
                case "tiff":
                    fileExtension = "image/tiff";
                    break;
                case "jpg":
                    fileExtension = "image/jpg";
                    break;
                case "jpeg":
                    fileExtension = "image/jpeg";
                    break;
                case "x-ms-png":
                    fileExtension = "image/x-ms-png";
                    break;
                case "png":
                    fileExtension = "image/png";
                    break;
            }
            var attachmentUploadInfo = _context.UploadDocument(fileName, fileExtension, fileContent, attachmentRelationship);
            

            var document = MapToInTrayDocument(attachmentUploadInfo);
            _result = document;
        }

        private IDocument MapToInTrayDocument(IAttachmentUploadInfo attachmentUploadInfo)
        {
            var document = VALNEVIK.ARLive.Dynamic.ARLiveDynamicType<IDocument>.NewInstance();
            document.DocumentId = attachmentUploadInfo.DocumentId;
            document.Name = attachmentUploadInfo.DocumentId;
            document.FileName = attachmentUploadInfo.OriginalFileName;
            document.OriginalFileSize = attachmentUploadInfo.OriginalFileSize;
            document.ThumbnailUri = attachmentUploadInfo.ThumbnailUri;
            return document;
        }

        private static void Log(Exception exception)
        {
            // Both faulted uploads and callback exceptions are logged at Fatal level with the same
            // message.
            LogManager.GetCurrentClassLogger().LogException(LogLevel.Fatal, "Attachment Upload Failed", exception);
        }
    }
}
