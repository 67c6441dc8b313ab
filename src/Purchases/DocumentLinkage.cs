using VALNEVIK.Huxley.API.Entities;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Holds the state of documents linked to a purchase record, including which links must be
    /// saved or removed once the record is saved.
    /// </summary>
    public class DocumentLinkage : IDocumentLinkage
    {
        // flag will be used to avoid wrongly enabling OCR and NLP in certain scenarios
        // i.e. attachment tab on BEAD
        public bool HasPreFilledFromOcrData { get; set; }

        // A document will be saved after record if it is newly linked. 
        public ILinkedDocument LinkedDocumentToSaveAfterRecord { get; set; }

        // A document will be saved after record if it is a newly imported or scanned document and it is unlinked. 
        public ILinkedDocument UnlinkedDocumentToSaveAfterRecord { get; set; }

        // A document will be unlinked after record if it is a previously linked document. 
        public bool DocumentUnlinked { get; set; }

        public bool LoadedFromInTray { get; set; }

        public ILinkedDocument OriginalLinkedDocument { get; set; }

        public Guid SavedLifecycleUid { get; set; }
    }
}
