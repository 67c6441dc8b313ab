// Stands in for the online document store that in-tray document thumbnails are read from, which
// can't be reached here: no thumbnail can be fetched, so every document keeps its placeholder.
using System.Collections.Generic;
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
    }
}
