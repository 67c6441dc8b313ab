/*
 * Creates a new S3UploadOrchestrator on each call, passing every argument through unchanged.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using System.Threading.Tasks;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public class S3UploadOrchestratorFactory: IS3UploadOrchestratorFactory
    {
        /// <summary>
        /// Each orchestrator keeps one document's upload token and result, so every document gets
        /// its own instance.
        /// </summary>
        public IS3UploadOrchestrator GetOrchestrator(IInTrayContext context, NewDocument uploadInfo, Func<string,IHttpRestClient> createHttpClientFunc, Action<IDocument, NewDocument> upDateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler)
        {
            return new S3UploadOrchestrator(context, uploadInfo, createHttpClientFunc,  upDateUiOnEndFunc, upDateUiOnFailFunc, scheduler);
        }
    }
}
