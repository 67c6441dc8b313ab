/*
 * Creates a new AttachmentUploadOrchestrator on every call, passing the context, upload info,
 * success and failure callbacks and scheduler straight through, so each upload keeps its own
 * result and callbacks.
 */
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using NewDocument = VALNEVIK.Huxley.UI.Model.Facades.InTray.NewDocument;

namespace VALNEVIK.Huxley.UI.Controllers.Attachments
{
    public class AttachmentUploadOrchestratorFactory:IAttachmentUploadOrchestratorFactory
    {
        public IAttachmentUploadOrchestrator GetOrchestrator(IAttachmentContext context, NewDocument uploadInfo, Action<IDocument, NewDocument> updateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler) =>
            new AttachmentUploadOrchestrator(context, uploadInfo, updateUiOnEndFunc, upDateUiOnFailFunc, scheduler);
    }
}
