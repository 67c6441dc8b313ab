/*
 * Creates an upload orchestrator for one new document. It is given the in-tray context, a function
 * that maps a string to an HTTP REST client, and a TaskScheduler. It also takes a success
 * callback, which receives the resulting IDocument with the upload info, and a failure callback,
 * which receives only the upload info.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Framework.Utilities.Mail;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.Utilities.RestClient;

namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public interface IS3UploadOrchestratorFactory
    {
        IS3UploadOrchestrator GetOrchestrator(IInTrayContext context, NewDocument uploadInfo, Func<string, IHttpRestClient> createHttpClientFunc,
            Action<IDocument, NewDocument> upDateUiOnEndFunc, Action<NewDocument> upDateUiOnFailFunc, TaskScheduler scheduler);
    }
}
