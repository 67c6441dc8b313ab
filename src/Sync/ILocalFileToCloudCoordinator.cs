/*
 * Contract, disposable, for uploading a local company file to the cloud: StartProvisioning begins,
 * synchronously by default, and progress, completion with cloud file display info, or failure
 * arrive as events.
 */
using System;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public interface ILocalFileToCloudCoordinator : IDisposable
    {
        event EventHandler<LocalToCloudArgs> UploadProgressChanged;

        event EventHandler<EventArgs<CloudFileDisplayInfo>> UploadCompleted;

        event EventHandler<EventArgs<Exception>> UploadFailed;

        void StartProvisioning(bool synchronous = true);
    }
}
