using VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the attachments screen: the documents attached to one record.</summary>
    public interface IAttachmentContext : IUIContext
    {
        AttachmentDocumentsContainer Documents(AttachmentRelationship relationship);
        bool IsAlexServiceUp();
        void DeleteDocument(string documentId);
        IAttachmentUploadInfo UploadDocument(string fileName, string contentType, string fileContent, AttachmentRelationship relationship);
    }
}
