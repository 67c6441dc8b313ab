/*
 * Contract for starting the upload of a named file's content under an attachment relationship.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Attachments
{
    public interface IAttachmentUploadOrchestrator
    {
        void UploadFileAsync(string fileName, string fileContent, AttachmentRelationship attachmentRelationship);
    }
}
