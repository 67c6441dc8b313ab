/*
 * Declares the in-tray screen's operations: unlinked documents, their metadata, upload in two
 * steps, linking and deleting, and a unique email address that can be regenerated.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IInTrayContext : IUIContext
    {
        InTrayDocumentsContainer GetCompositeObjectForUnlinkedDocuments();
        IEnumerable<IDocument> GetMetadata(IEnumerable<string> documentIds);
        /// <summary>
        /// An upload starts here and is finished by EndS3Upload, which takes the file name and key
        /// and returns the document.
        /// </summary>
        IInTrayDocumentUploadToS3Info BeginS3Upload();
        IDocument EndS3Upload(string fileName, string key);
        void InsertLinkedDocument(Guid documentId);
        void DeleteDocument(string documentId);
        string GetUniqueEmailAddress();
        /// <summary>
        /// Replaces the unique email address with a new one and returns it.
        /// </summary>
        string RegenerateUniqueEmailAddress();
    }
}
