/*
 * Downloads a file in the background through one WebClient that is kept for the manager's life.
 * Its progress and completion events are raised again with this manager as the sender, so
 * listeners never see the client.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace AccountRight.UpdateServices
{
    /// <summary>Downloads a file in the background, passing on its progress and its end.</summary>
    public class DownloadStatusManager : IDownloadManager
    {
        private readonly WebClient _client = new WebClient();

        public DownloadStatusManager()
        {
            _client.DownloadProgressChanged += (sender, e) => DownloadProgressChanged?.Invoke(this, e);
            _client.DownloadFileCompleted += (sender, e) => DownloadCompleted?.Invoke(this, e);
        }

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;
        public event AsyncCompletedEventHandler DownloadCompleted;

        public void Download(Uri address, string fileName)
        {
            // Returns at once, and the WebClient refuses a second download while one is still
            // running.
            _client.DownloadFileAsync(address, fileName);
        }

        public void CancelDownload()
        {
            _client.CancelAsync();
        }
    }
}
