/*
 * Contract for an in-tray document: its ids, file name, status and time received, the data read
 * from it, its links to transactions, a thumbnail link and the source image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A scanned or uploaded document, such as a receipt.</summary>
    public interface IDocument
    {
        string DocumentId { get; set; }
        string FileName { get; set; }
        string Name { get; set; }
        string Status { get; set; }
        DateTime ReceivedOn { get; set; }
        IInTrayDocumentData InTrayData { get; set; }
        IList<AttachmentRelationship> Relationships { get; set; }
        string ThumbnailUri { get; set; }
        /// <summary>
        /// Holds a System.Drawing.Image, which is IDisposable.
        /// </summary>
        Image SourceImage { get; set; }
        string Channel { get; set; }
        IInTrayDocumentData OcrData { get; set; }
        /// <summary>
        /// A long, so values past int.MaxValue fit.
        /// </summary>
        long OriginalFileSize { get; set; }
    }
}
