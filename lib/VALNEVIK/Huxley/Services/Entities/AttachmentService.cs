/*
 * Keeps uploaded files on disk and a listing of them in the company file's AttachedDocument table,
 * both found through Folder. Upload writes the decoded bytes under a free name, adds a listing
 * carrying the caller's relationship and saves. GetDocuments and Documents select listings by
 * relationship and check that each file is still there. DeleteDocument removes the file, then the
 * listing, then saves. The listing's Name, not FileName, is the name on disk, and PathOf joins it
 * to Folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Attachment;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Documents attached to records: each is a file in the folder beside the company file named
    /// "&lt;company file name&gt; Attachments", listed in the company file with the record it belongs to.
    /// </summary>
    public class AttachmentService : IAttachmentService
    {
        private readonly CompanyFileDatabase _database;

        public AttachmentService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string Folder => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_database.FilePath)), _database.FileName + " Attachments");

        private IList<AttachedDocument> Records => _database.Table<AttachedDocument>();

        public AttachmentDocumentsContainer GetDocuments(AttachmentRelationship relationship)
        {
            // A listing matches when any one of its relationships has both the same Key and the
            // same Value, so a document tied to several records is found from each of them.
            var attached = Records.Where(r => r.Relationships.Any(a => a.Key == relationship.Key && a.Value == relationship.Value)).ToList();
            // Listings whose file has gone from the folder are left out, and the shortfall sets
            // ErrorGettingDocumentMetadata; three listings with two files on disk return two
            // documents with the flag set.
            var found = attached.Where(r => File.Exists(PathOf(r))).ToList();
            return new AttachmentDocumentsContainer
            {
                ErrorGettingDocumentMetadata = found.Count < attached.Count,
                Documents = found.Cast<IDocument>().ToList()
            };
        }

        /// <summary>The store is beside the company file, so it is there while the company file's folder is.</summary>
        public AttachmentDocumentsResponse Documents(AttachmentRelationship relationship)
        {
            var found = GetDocuments(relationship);
            return new AttachmentDocumentsResponse { Documents = found.Documents, ErrorGettingDocument = found.ErrorGettingDocumentMetadata };
        }

        /// <summary>
        /// Checks the company file's own directory, not the attachments folder, which Upload
        /// creates when it is missing.
        /// </summary>
        public bool IsAvailable() => Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(_database.FilePath)));

        public void DeleteDocument(string documentId)
        {
            var record = Records.FirstOrDefault(r => r.DocumentId == documentId);
            if (record == null)
            {
                return;
            }
            // The file goes first: if File.Delete throws, the listing stays and nothing is saved.
            File.Delete(PathOf(record));
            Records.Remove(record);
            _database.Save();
        }

        /// <summary>Keeps the file under its own name (numbered when that name is taken) and lists it with the record.</summary>
        public IAttachmentUploadInfo Upload(string fileName, string contentType, string fileContent, AttachmentRelationship relationship)
        {
            Directory.CreateDirectory(Folder);
            // Decoding comes before any file is written, so content that is not valid base64
            // throws a FormatException and leaves at most the created folder behind.
            var content = Convert.FromBase64String(fileContent);
            var name = Path.GetFileName(fileName);
            // A name is free only when no file of that name is in the folder and no listing uses
            // it; otherwise a number from 2 upwards goes before the extension, so a taken
            // "report.pdf" becomes "report (2).pdf", then "report (3).pdf".
            for (var i = 2; File.Exists(Path.Combine(Folder, name)) || Records.Any(r => r.Name == name); i++)
            {
                name = Path.GetFileNameWithoutExtension(fileName) + " (" + i + ")" + Path.GetExtension(fileName);
            }
            File.WriteAllBytes(Path.Combine(Folder, name), content);
            var record = new AttachedDocument
            {
                DocumentId = Guid.NewGuid().ToString(),
                FileName = Path.GetFileName(fileName),
                Name = name,
                ReceivedOn = DateTime.Now,
                OriginalFileSize = content.Length,
                ThumbnailUri = new Uri(Path.Combine(Folder, name)).AbsoluteUri,
                Relationships = new List<AttachmentRelationship> { relationship }
            };
            Records.Add(record);
            _database.Save();
            return new AttachmentUploadInfo { DocumentId = record.DocumentId, OriginalFileName = record.FileName, OriginalFileSize = record.OriginalFileSize, ThumbnailUri = record.ThumbnailUri };
        }

        private string PathOf(Document record) => Path.Combine(Folder, record.Name);
    }
}
