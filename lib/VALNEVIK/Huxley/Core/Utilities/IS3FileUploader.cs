using System.Threading.Tasks;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;

namespace VALNEVIK.Huxley.Core.Utilities
{
    /// <summary>Uploads a file to the online file store under the credential's path.</summary>
    public interface IS3FileUploader
    {
        Task UploadFile(IFileUploadCredential credential, string filePath);
    }
}
