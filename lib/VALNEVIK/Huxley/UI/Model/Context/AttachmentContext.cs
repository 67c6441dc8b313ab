/*
 * Passes attachment requests for a record relationship straight to the attachment service,
 * requested anew for each call: listing, uploading and deleting documents, and checking whether
 * the service is up. The context also holds the page size for has-attachment indicator requests.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Attachment;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Settings of the requests for how many documents are attached to records, and the session of the attachments screen.</summary>
    public class AttachmentContext : UIContext, IAttachmentContext
    {
        public const int PageSizeOfHasAttachmentIndicatorRequestCall = 200;

        public AttachmentContext(IUIContext session) : base(session)
        {
        }

        private IAttachmentService Attachments => CreateService<IAttachmentService>();

        public AttachmentDocumentsContainer Documents(AttachmentRelationship relationship) => Attachments.GetDocuments(relationship);

        public bool IsAlexServiceUp() => Attachments.IsAvailable();

        public void DeleteDocument(string documentId) => Attachments.DeleteDocument(documentId);

        /// <summary>
        /// The file content is handed over as a string, together with its name, content type and
        /// the relationship it is attached to.
        /// </summary>
        public IAttachmentUploadInfo UploadDocument(string fileName, string contentType, string fileContent, AttachmentRelationship relationship) => Attachments.Upload(fileName, contentType, fileContent, relationship);
    }
}
