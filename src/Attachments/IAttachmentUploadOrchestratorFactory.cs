/*
 * Creates upload orchestrators for a context and upload info, given callbacks for the finished
 * document and for failure, and a task scheduler.
 */
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;

namespace VALNEVIK.Huxley.UI.Controllers.Attachments
{
    public interface IAttachmentUploadOrchestratorFactory
    {
        IAttachmentUploadOrchestrator GetOrchestrator(IAttachmentContext context, NewDocument uploadInfo,
            Action<IDocument, NewDocument> updateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler);
    }
}
