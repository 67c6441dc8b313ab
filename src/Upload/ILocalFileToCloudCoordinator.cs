/*
 * Declares a disposable coordinator for moving a local file to the cloud, which reports progress,
 * completion with display info, or failure with its exception through events once provisioning
 * starts.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Upload
{
    using System;

    using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
    using VALNEVIK.Huxley.Utilities.General;

    public interface ILocalFileToCloudCoordinator : IDisposable
    {
        event EventHandler<LocalToCloudArgs> UploadProgressChanged;

        event EventHandler<VALNEVIK.Huxley.Utilities.General.EventArgs<CloudFileDisplayInfo>> UploadCompleted;

        event EventHandler<VALNEVIK.Huxley.Utilities.General.EventArgs<Exception>> UploadFailed;

        /// <summary>
        /// Callers that omit the argument get synchronous provisioning.
        /// </summary>
        void StartProvisioning(bool synchronous = true);
    }
}
