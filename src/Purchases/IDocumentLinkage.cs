using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    /// <summary>
    /// Holds link and unlink state that is applied only after the transaction is recorded.
    /// </summary>
    public interface IDocumentLinkage
    {
        /// <summary>Whether the transaction has been pre filled by OCR data</summary>
        bool HasPreFilledFromOcrData { get; set; }

        /// <summary> Saved document to link to a transaction after record</summary>
        ILinkedDocument LinkedDocumentToSaveAfterRecord { get; set; }

        /// <summary> Saved document to unlink from a transaction after record</summary>
        ILinkedDocument UnlinkedDocumentToSaveAfterRecord { get; set; }

        /// <summary> Whether the document has been unlinked from the transaction</summary>
        bool DocumentUnlinked { get; set; }

        /// <summary> Saved value to determine whether a transaction was loaded from the In Tray </summary>
        bool LoadedFromInTray { get; set; }

        /// <summary> The originally linked document </summary>
        ILinkedDocument OriginalLinkedDocument { get; set; }

        /// <summary> The uid given to a transaction by the SaveAndLinkDocument method </summary>
        Guid SavedLifecycleUid { get; set; }
    }
}
