/*
 * Link between a document and a business event, naming the event by int id, by lifecycle Guid and
 * by string uid.
 */
using System;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A document linked to a transaction.</summary>
    public interface ILinkedDocument
    {
        /// <summary>
        /// A Guid here, whereas IDocument.DocumentId is a string.
        /// </summary>
        Guid DocumentId { get; set; }
        IDocument Document { get; set; }
        int BusinessEventId { get; set; }
        Guid BusinessEventLifecycleUid { get; set; }
        string BusinessEventUid { get; set; }
        InTrayDocumentType DocType { get; set; }
    }
}
