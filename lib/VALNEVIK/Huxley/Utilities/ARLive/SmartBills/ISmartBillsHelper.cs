/*
 * Declares two ways to fetch thumbnails by URI: all at once into a dictionary keyed by URI, or in
 * the background, with each one reaching onLoaded as a task of its URI and image.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

namespace VALNEVIK.Huxley.Utilities.ARLive.SmartBills
{
    /// <summary>Reads the thumbnails of in-tray documents from the online document store.</summary>
    public interface ISmartBillsHelper
    {
        IDictionary<string, Image> GetImageThumbnails(IEnumerable<string> thumbnailUris);
        void LoadRemainingThumbnails(IEnumerable<string> thumbnailUris, TaskScheduler scheduler, Action<Task<Tuple<string, Image>>> onLoaded, TaskScheduler uiScheduler, CancellationTokenSource cancellation);
    }
}
