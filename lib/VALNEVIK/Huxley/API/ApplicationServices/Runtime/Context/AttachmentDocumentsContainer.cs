using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.ApplicationServices.Runtime.Context
{
    /// <summary>The documents attached to a record, and whether some of them could not be read.</summary>
    public class AttachmentDocumentsContainer
    {
        public IList<IDocument> Documents { get; set; } = new List<IDocument>();
        public bool ErrorGettingDocumentMetadata { get; set; }
    }
}
