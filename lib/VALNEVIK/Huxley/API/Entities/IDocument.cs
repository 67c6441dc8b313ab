using System;
using System.Collections.Generic;
using System.Drawing;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A scanned or uploaded document, such as a receipt.</summary>
    public interface IDocument
    {
        string DocumentId { get; set; }
        IList<AttachmentRelationship> Relationships { get; set; }
        Uri ThumbnailUri { get; set; }
        Image SourceImage { get; set; }
    }
}
