// Working replacement of the online file store that company files are uploaded to and downloaded from,
// which can't be had here: it keeps each blob as a file under the folder OnlineServerFolder names (the
// container's address being the file's path within it), for a shared access key that is a token the
// sign-in stand-in issued and that is still accepted.
using System.IO;
using System.Net;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    public class BlobClient : IBlobClient
    {
        public void UploadBlobStream(string containerUri, string sharedAccessKey, Stream source)
        {
            var path = PathOf(containerUri, sharedAccessKey);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var target = File.Create(path))
            {
                source.CopyTo(target);
            }
        }

        public void DownloadBlobToStream(string containerUri, string sharedAccessKey, Stream target)
        {
            var path = PathOf(containerUri, sharedAccessKey);
            if (!File.Exists(path))
            {
                throw new WebException("The online file store has no blob " + containerUri + ".");
            }
            using (var source = File.OpenRead(path))
            {
                source.CopyTo(target);
            }
        }

        private static string PathOf(string containerUri, string sharedAccessKey)
        {
            if (!OnlineServerFolder.Accepts(sharedAccessKey))
            {
                throw new WebException("The online file store refused the access key: the session it was given for has ended.");
            }
            return Path.Combine(OnlineServerFolder.Path, containerUri);
        }
    }
}
