// Stands in for the online document store that in-tray document thumbnails are read from, which
// can't be reached here: no thumbnail can be fetched, so every document keeps its placeholder.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.ARLive.SmartBills
{
    public class SmartBillsHelper : ISmartBillsHelper
    {
        public IDictionary<string, Image> GetImageThumbnails(IEnumerable<string> thumbnailUris)
        {
            return thumbnailUris.Distinct().ToDictionary(uri => uri, uri => (Image)null);
        }

        public void LoadRemainingThumbnails(IEnumerable<string> thumbnailUris, TaskScheduler scheduler, Action<Task<Tuple<string, Image>>> onLoaded, TaskScheduler uiScheduler, CancellationTokenSource cancellation)
        {
            foreach (var uri in thumbnailUris)
            {
                Task.Factory.StartNew(() => Tuple.Create(uri, (Image)null), cancellation.Token, TaskCreationOptions.None, scheduler).ContinueWith(onLoaded, uiScheduler);
            }
        }
    }
}
