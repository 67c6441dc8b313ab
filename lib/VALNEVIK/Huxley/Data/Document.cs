/*
 * Holds one in-tray document: its ids, file name, status, receipt time, the data read from it and
 * its attachment relationships. Relationships starts as an empty list, so callers can add to it
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class Document : IDocument
    {
        public string DocumentId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Status { get; set; }
        public DateTime ReceivedOn { get; set; }
        public IInTrayDocumentData InTrayData { get; set; }
        public IList<AttachmentRelationship> Relationships { get; set; } = new List<AttachmentRelationship>();
        public string ThumbnailUri { get; set; }

        /// <summary>
        /// Left out of JSON, so the image is never written or read with the document and exists
        /// only in memory.
        /// </summary>
        [JsonIgnore]
        public Image SourceImage { get; set; }
        public string Channel { get; set; }
        public IInTrayDocumentData OcrData { get; set; }
        public long OriginalFileSize { get; set; }
    }
}
