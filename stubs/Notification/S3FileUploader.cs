// Working replacement of the online file store that e-mail attachments of online company files are
// uploaded to, which can't be had here: each file is copied into its folder of this machine
// (OnlineServerFolder.For("Files")) under the key the store names it by (the credential's path and
// the file's name).
using System.IO;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Core.Utilities
{
    public class S3FileUploader : IS3FileUploader
    {
        public static string GetKeyName(string path, string filePath)
        {
            return path.TrimEnd('/') + "/" + Path.GetFileName(filePath);
        }

        public Task UploadFile(IFileUploadCredential credential, string filePath)
        {
            return Task.Run(() =>
            {
                var target = Path.Combine(OnlineServerFolder.For("Files"), GetKeyName(credential.Path, filePath).Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(filePath, target, true);
            });
        }
    }
}
