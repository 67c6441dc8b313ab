/*
 * Uploads one new document in three dependent steps. A begin call returns a token with the upload
 * URL, form field name, form parameters and key; the file is posted to that URL; and an end call
 * with the file name and key returns the created document. The steps run on a task only while the
 * document is still waiting, and the outcome is reported through the end or fail callback on the
 * supplied scheduler.
 */
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Notification;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.Utilities.RestClient;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    /// <summary>
    /// Performs the direct S3 upload of a single document.
    /// This class is created per document and orchestrates the begin, push and end steps of the upload.
    /// </summary>
    public class S3UploadOrchestrator : IS3UploadOrchestrator
    {
        private readonly IInTrayContext _context;
        /// <summary>
        /// Written by InitiateS3Upload and read by the two later steps, so those steps cannot run
        /// before it.
        /// </summary>
        private IInTrayDocumentUploadToS3Info _s3UploadToken;
        private readonly NewDocument _uploadInfo;
        /// <summary>
        /// Set on the background task by CompleteS3Upload and read by the continuation only after
        /// that task has finished.
        /// </summary>
        private IDocument _result;
        private readonly Func<string, IHttpRestClient> _createHttpClientFunc;
        private readonly Action<IDocument, NewDocument> _upDateUiOnEndFunc;
        private readonly Action<NewDocument> _upDateUiOnFailFunc;
        private readonly TimeSpan _uploadTimeout = TimeSpan.FromMinutes(10);
        private readonly TaskScheduler _scheduler;

        public S3UploadOrchestrator(IInTrayContext context, NewDocument uploadInfo, Func<string,IHttpRestClient> createHttpClientFunc, Action<IDocument, NewDocument> upDateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler)
        {
            _context = context;
            _uploadInfo = uploadInfo;
            _createHttpClientFunc = createHttpClientFunc;
            _upDateUiOnEndFunc = upDateUiOnEndFunc;
            _upDateUiOnFailFunc = upDateUiOnFailFunc;
            _scheduler = scheduler;
        }


        private void InitiateS3Upload()
        {
            _s3UploadToken = _context.BeginS3Upload();
        }

        private void PushDocumentToS3()
        {
            using (var httpClient = _createHttpClientFunc(_s3UploadToken.UploadUrl))
            {
                // Waits up to _uploadTimeout, ten minutes; an exception here faults the task, so
                // CompleteS3Upload never runs and the fail callback is used.
                httpClient.PostFormData(_s3UploadToken.UploadUrl, _uploadInfo.SourceFile, _uploadInfo.FileNameText, _s3UploadToken.FileFormFieldName, _s3UploadToken.FormParameters).WaitForResponseAndEnsureSuccess(_uploadTimeout);
            }
        }

        private void CompleteS3Upload()
        {
            _result = _context.EndS3Upload(_uploadInfo.FileNameText, _s3UploadToken.Key);
        }

        internal void OrchestrateUpload()
        {
            InitiateS3Upload();
            PushDocumentToS3();
            CompleteS3Upload();
        }

        private Task UploadFile()
        {
            // Documents in any state other than Waiting are not uploaded; the null return makes
            // the caller report failure at once.
            if (_uploadInfo.DocumentState == NewDocumentState.Waiting)
            {
                return Task.Factory.StartNew(OrchestrateUpload);
            }

            return null;
        }

        public void UploadFileToTrinityViaS3Async()
        {
            var task = UploadFile();
            
            if (task != null)
            {
                task.ContinueWith(t =>
                {
                    try
                    {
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
                        // Exceptions thrown by either callback are logged and swallowed, so they
                        // do not fault the continuation.
                        Log(e);
                    }
                }, _scheduler);
            }
            else
            {
                // With no task, the fail callback runs on the calling thread rather than through
                // _scheduler.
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

        private static void Log(Exception exception)
        {
            var logger = LogManager.GetCurrentClassLogger();
            logger.LogException(LogLevel.Error, "Smart Document Direct Upload Failed", exception);
        }
    }
}
