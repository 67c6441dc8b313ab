/*
 * Lists in-tray documents or fetches them by string ids, and uploads a file through a begin and
 * end pair of calls. It also links documents, deletes one by id, and returns a file URL for a
 * document.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IInTrayService : IServiceBase
    {
        InTrayDocumentsContainer GetDocuments();
        IEnumerable<IDocument> GetDocuments(IEnumerable<string> documentIds);
        /// <summary>
        /// BeginUpload returns upload information; EndUpload takes a file name and key and returns
        /// the new document.
        /// </summary>
        IInTrayDocumentUploadToS3Info BeginUpload();
        IDocument EndUpload(string fileName, string key);
        /// <summary>
        /// InsertLinkedDocument takes a Guid, while the other calls identify documents by string
        /// id.
        /// </summary>
        void InsertLinkedDocument(Guid documentId);
        /// <summary>
        /// Returns a bool for whether the link was made.
        /// </summary>
        bool LinkDocument(ILinkedDocument linkedDocument);
        void DeleteDocument(string documentId);
        string GetFileUrl(string documentId);
    }
}
