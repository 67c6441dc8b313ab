/*
 * Uploads a local file using a credential fetched from the notification service and returns an
 * IS3Attachment describing the upload. Upload validates its inputs, creates the shared uploader
 * only if none is set, waits for the upload to finish, and then fills in the attachment's file
 * name, upload password, key and MIME type.
 */
using System;
using System.Web;
using System.IO;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.Core.Utilities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class FileUploadService
    {
        /// <summary>
        /// Because this field is static it is kept across calls, and an uploader assigned before
        /// the first Upload is used in place of a new S3FileUploader.
        /// </summary>
        internal static IS3FileUploader _fileUploader;

        public static IS3Attachment Upload(
            IUIContext context, 
            string filePath
            )
        {
            if (context == null)
            {
                throw new ArgumentException("Context is null");
            }

            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Null/Empty filepath");
            }

            if (!File.Exists(filePath))
            {
                throw new ArgumentException("Not found filepath");
            }

            _fileUploader = _fileUploader?? new S3FileUploader();

            var notificationService = context.CreateService<INotificationContainerService>(false);
            var uploadCred = notificationService.GetFileUploadCredential();

            var uploadTask = _fileUploader.UploadFile(uploadCred, filePath);

            // The calling thread blocks until the upload ends, which makes Upload synchronous.
            uploadTask.Wait();

            if (uploadTask.IsFaulted)
            {
                throw uploadTask.Exception;
            }

            var fileName = Path.GetFileName(filePath);

            var s3Attachment = ARLiveDynamicType<IS3Attachment>.NewInstance();
            s3Attachment.Filename = fileName;
            s3Attachment.UploadPassword = uploadCred.UploadPassword;
            // The key is built from the credential's Path and the local file path.
            s3Attachment.KeyName = S3FileUploader.GetKeyName(uploadCred.Path, filePath);
            // The type is looked up from the file name's extension, so "report.pdf" gives
            // "application/pdf".
            s3Attachment.MimeType = MimeMapping.GetMimeMapping(fileName);

            return s3Attachment;
        }
    }
}
