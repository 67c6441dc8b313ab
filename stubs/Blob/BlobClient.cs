// Stands in for the online file store that company files are uploaded to and downloaded from. It
// cannot be reached here, so no file goes up or comes down.
using System.IO;
using System.Net;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    public class BlobClient : IBlobClient
    {
        public void UploadBlobStream(string containerUri, string sharedAccessKey, Stream source)
        {
            throw new WebException("The online file store can't be reached.");
        }

        public void DownloadBlobToStream(string containerUri, string sharedAccessKey, Stream target)
        {
            throw new WebException("The online file store can't be reached.");
        }
    }
}
