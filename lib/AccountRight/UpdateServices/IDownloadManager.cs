using System.ComponentModel;
using System.Net;

namespace AccountRight.UpdateServices
{
    /// <summary>Downloads an update's installer, telling of its progress, and can be cancelled.</summary>
    public interface IDownloadManager
    {
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
        event AsyncCompletedEventHandler DownloadCompleted;
        void CancelDownload();
    }
}
