/*
 * Carries the documents found for an attachment request, plus a flag for whether fetching them
 * failed.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Attachment
{
    public class AttachmentDocumentsResponse
    {
        /// <summary>
        /// Starts as an empty list, so a caller can read it even when nothing was found.
        /// </summary>
        public IList<IDocument> Documents { get; set; } = new List<IDocument>();
        public bool ErrorGettingDocument { get; set; }
    }
}
