using VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Attachment
{
    /// <summary>Documents attached to records of the company file.</summary>
    public interface IAttachmentService : IServiceBase
    {
        AttachmentDocumentsContainer GetDocuments(AttachmentRelationship relationship);
        /// <summary>The documents attached to the record, and whether some could not be read.</summary>
        AttachmentDocumentsResponse Documents(AttachmentRelationship relationship);
        bool IsAvailable();
        void DeleteDocument(string documentId);
        IAttachmentUploadInfo Upload(string fileName, string contentType, string fileContent, AttachmentRelationship relationship);
    }
}
