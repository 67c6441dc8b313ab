/*
 * Serves the in tray screens by passing every document call to an IInTrayService and every e-mail
 * address call to an InTrayEmailService. No state is kept between calls: each use of Documents
 * gets a service, and each address call makes a new e-mail service keyed by the database id and
 * file name.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the in tray screens: documents kept beside the company file; the e-mail address documents are sent to comes from the online service.</summary>
    public class InTrayContext : UIContext, IInTrayContext
    {
        public InTrayContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// Expression-bodied, so every method below gets its own service from CreateService rather
        /// than sharing one.
        /// </summary>
        private IInTrayService Documents => CreateService<IInTrayService>();

        public InTrayDocumentsContainer GetCompositeObjectForUnlinkedDocuments() => Documents.GetDocuments();

        public IEnumerable<IDocument> GetMetadata(IEnumerable<string> documentIds) => Documents.GetDocuments(documentIds);

        public IInTrayDocumentUploadToS3Info BeginS3Upload() => Documents.BeginUpload();

        public IDocument EndS3Upload(string fileName, string key) => Documents.EndUpload(fileName, key);

        public void InsertLinkedDocument(Guid documentId) => Documents.InsertLinkedDocument(documentId);

        public void DeleteDocument(string documentId) => Documents.DeleteDocument(documentId);

        public string GetUniqueEmailAddress() => new Stubs.InTrayEmailService().GetAddress(Database.Id, Database.FileName);

        /// <summary>
        /// Passes the same database id and file name as GetUniqueEmailAddress, so both calls
        /// address the same company file.
        /// </summary>
        public string RegenerateUniqueEmailAddress() => new Stubs.InTrayEmailService().RenewAddress(Database.Id, Database.FileName);
    }
}
