/*
 * Kinds of in-tray notification, numbered from zero in declared order.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayNotificationType
    {
        InTrayUpdateDocumentStatus,
        LinkedToNewTransaction,
        NewDocument,
        FlushCache,
        DocumentAdded,
        DocumentRemoved,
        DocumentCountChanged,
        AllDocumentsUnlinked,
        LinkRequest,
        LinkConfirm,
        UnlinkAllRequest,
        RefreshInTray,
        UnlinkRequested,
        DocumentsReceived,
        /// <summary>
        /// These last five names are aliases equal to earlier members, so a switch cannot carry a
        /// case for both an alias and its target.
        /// </summary>
        DocumentUploaded = DocumentAdded,
        DocumentDeleted = DocumentRemoved,
        Linked = LinkedToNewTransaction,
        Addition = DocumentAdded,
        Removal = DocumentRemoved,
    }
}
