// Stand-in for the online file store that e-mail attachments of online company files are uploaded
// to. It cannot be reached here, so every upload fails; the key a file would be stored under is
// worked out as the store names it.
using System.IO;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;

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
            var upload = new TaskCompletionSource<bool>();
            upload.SetException(new HuxleyLiveServicesException(ExceptionCodes.NotificationServiceUnavailable));
            return upload.Task;
        }
    }
}
