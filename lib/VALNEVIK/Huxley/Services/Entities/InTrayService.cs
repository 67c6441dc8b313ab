using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The in tray of a company file: each document is a file in the folder beside the company file
    /// named "&lt;company file name&gt; In Tray" and is listed in the company file. Files put in the
    /// folder by hand join the in tray when it is next listed. No text is read from documents here,
    /// so a document's read data is empty from the start. A document is linked while a transaction
    /// has it; it can be deleted only when it is not.
    /// </summary>
    public class InTrayService : IInTrayService
    {
        private const string Linked = "linked", Unlinked = "unlinked";
        private readonly CompanyFileDatabase _database;

        public InTrayService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public string Folder => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_database.FilePath)), _database.FileName + " In Tray");

        private IList<Document> Records => _database.Table<Document>();

        public InTrayDocumentsContainer GetDocuments()
        {
            var container = new InTrayDocumentsContainer { ErrorPreparingLatestDocuments = false };
            try
            {
                Directory.CreateDirectory(Folder);
                var added = Directory.GetFiles(Folder).Select(Path.GetFileName).Where(n => !Guid.TryParse(n, out _) && Records.All(r => r.Name != n)).ToList();
                foreach (var name in added)
                {
                    Records.Add(NewRecord(Guid.NewGuid().ToString(), name, name, File.GetLastWriteTime(Path.Combine(Folder, name)), "Folder"));
                }
                if (added.Any())
                {
                    _database.Save();
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                container.ErrorPreparingLatestDocuments = true;
            }
            var found = Records.Where(r => File.Exists(PathOf(r))).ToList();
            container.ErrorGettingDocumentMetadata = found.Count < Records.Count;
            container.Documents = found.Select(r => (IDocument)WithStatus(r)).ToList();
            return container;
        }

        public IEnumerable<IDocument> GetDocuments(IEnumerable<string> documentIds)
        {
            return Records.Where(r => documentIds.Contains(r.DocumentId)).Select(WithStatus).ToList();
        }

        /// <summary>An upload into the folder under a new key, which becomes the document's id.</summary>
        public IInTrayDocumentUploadToS3Info BeginUpload()
        {
            Directory.CreateDirectory(Folder);
            var key = Guid.NewGuid().ToString();
            return new InTrayDocumentUploadToS3Info
            {
                UploadUrl = new Uri(Folder + Path.DirectorySeparatorChar).AbsoluteUri,
                FileFormFieldName = "file",
                FormParameters = { { "key", key } },
                Key = key
            };
        }

        /// <summary>Lists the uploaded file as a document, renamed to its own file name (numbered when that name is taken).</summary>
        public IDocument EndUpload(string fileName, string key)
        {
            var uploaded = Path.Combine(Folder, key);
            if (!File.Exists(uploaded))
            {
                throw new FileNotFoundException("The document was not uploaded.", fileName);
            }
            // Documents added together end their uploads on threads of their own, so one at a time.
            lock (_database)
            {
                var name = Path.GetFileName(fileName);
                for (var i = 2; File.Exists(Path.Combine(Folder, name)) || Records.Any(r => r.Name == name); i++)
                {
                    name = Path.GetFileNameWithoutExtension(fileName) + " (" + i + ")" + Path.GetExtension(fileName);
                }
                File.Move(uploaded, Path.Combine(Folder, name));
                var record = NewRecord(key, Path.GetFileName(fileName), name, DateTime.Now, "Upload");
                Records.Add(record);
                _database.Save();
                return WithStatus(record);
            }
        }

        /// <summary>Lists the document among the company file's documents, not yet linked to a transaction.</summary>
        public void InsertLinkedDocument(Guid documentId)
        {
            var record = Records.First(r => r.DocumentId == documentId.ToString());
            var links = _database.Table<LinkedDocument>();
            if (!links.Any(l => l.DocumentId == documentId))
            {
                links.Add(new LinkedDocument { DocumentId = documentId, Document = record });
                _database.Save();
            }
        }

        /// <summary>Links the document to the transaction, unless it is not in the in tray or is linked to that transaction already.</summary>
        public bool LinkDocument(ILinkedDocument linkedDocument)
        {
            var record = Records.FirstOrDefault(r => r.DocumentId == linkedDocument.DocumentId.ToString());
            var links = _database.Table<LinkedDocument>();
            if (record == null || string.IsNullOrEmpty(linkedDocument.BusinessEventUid) || links.Any(l => l.DocumentId == linkedDocument.DocumentId && l.BusinessEventUid == linkedDocument.BusinessEventUid))
            {
                return false;
            }
            foreach (var unlinked in links.Where(l => l.DocumentId == linkedDocument.DocumentId && l.BusinessEventUid == null).ToList())
            {
                links.Remove(unlinked);
            }
            links.Add(new LinkedDocument
            {
                DocumentId = linkedDocument.DocumentId,
                Document = record,
                BusinessEventId = linkedDocument.BusinessEventId,
                BusinessEventLifecycleUid = linkedDocument.BusinessEventLifecycleUid,
                BusinessEventUid = linkedDocument.BusinessEventUid,
                DocType = linkedDocument.DocType
            });
            _database.Save();
            return true;
        }

        public void DeleteDocument(string documentId)
        {
            var record = Records.FirstOrDefault(r => r.DocumentId == documentId);
            if (record == null)
            {
                return;
            }
            if (IsLinked(record))
            {
                throw new HuxleyApplicationException(ExceptionCodes.InTrayLinkedDocumentCannotBeDeleted, "A document linked to a transaction cannot be deleted.");
            }
            File.Delete(PathOf(record));
            Records.Remove(record);
            var links = _database.Table<LinkedDocument>();
            foreach (var link in links.Where(l => l.DocumentId.ToString() == documentId).ToList())
            {
                links.Remove(link);
            }
            _database.Save();
        }

        /// <summary>The address of the document's file, or null when there is no such document or file.</summary>
        public string GetFileUrl(string documentId)
        {
            var record = Records.FirstOrDefault(r => r.DocumentId == documentId);
            return record != null && File.Exists(PathOf(record)) ? new Uri(PathOf(record)).AbsoluteUri : null;
        }

        /// <summary>A document listed as come by that channel: uploaded through the in tray, or put in its folder by hand.</summary>
        private Document NewRecord(string documentId, string fileName, string name, DateTime receivedOn, string channel)
        {
            var read = new InTrayDocumentData();
            return new Document
            {
                DocumentId = documentId,
                FileName = fileName,
                Name = name,
                ReceivedOn = receivedOn,
                Channel = channel,
                ThumbnailUri = new Uri(Path.Combine(Folder, name)).AbsoluteUri,
                InTrayData = read,
                OcrData = read,
                // A transaction's link to an in tray document names it by this relationship, by which the transaction's screen can give it back.
                Relationships = { new AttachmentRelationship { Key = "inTrayId", Value = documentId } }
            };
        }

        private string PathOf(Document record) => Path.Combine(Folder, record.Name);

        private bool IsLinked(Document record)
        {
            return _database.Table<LinkedDocument>().Any(l => l.DocumentId.ToString() == record.DocumentId && l.BusinessEventUid != null);
        }

        private Document WithStatus(Document record)
        {
            record.Status = IsLinked(record) ? Linked : Unlinked;
            return record;
        }
    }
}
