/*
 * Links a stored document to a business event. It holds the document's id and object, the event's
 * numeric id, its lifecycle id and uid string, and the document type.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class LinkedDocument : ILinkedDocument
    {
        public Guid DocumentId { get; set; }
        public IDocument Document { get; set; }
        public int BusinessEventId { get; set; }
        public Guid BusinessEventLifecycleUid { get; set; }
        public string BusinessEventUid { get; set; }
        public InTrayDocumentType DocType { get; set; }
    }
}
