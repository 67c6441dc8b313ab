/*
 * Contract, disposable, for downloading a cloud company file into a local sync file:
 * StartProvisioning takes the file name and a TaskScheduler, and progress text, completion or
 * failure arrive as events.
 */
using System;
using System.Threading.Tasks;
using VALNEVIK.Huxley.Utilities.General;

namespace VALNEVIK.Huxley.UI.Controllers.Sync
{
    public interface ISyncCloudToLocalFileCoordinator : IDisposable
    {
        event EventHandler<EventArgs<string>> DownloadProgressChanged;

        event EventHandler DownloadCompleted;

        event EventHandler<EventArgs<Exception>> DownloadFailed;

        void StartProvisioning(string syncFileName, TaskScheduler scheduler);
    }
}
