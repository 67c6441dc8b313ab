using System.IO;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>The online file store that company files are uploaded to and downloaded from.</summary>
    public interface IBlobClient
    {
        void UploadBlobStream(string containerUri, string sharedAccessKey, Stream source);
        void DownloadBlobToStream(string containerUri, string sharedAccessKey, Stream target);
    }
}
