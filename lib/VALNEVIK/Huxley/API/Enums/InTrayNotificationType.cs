namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayNotificationType
    {
        InTrayUpdateDocumentStatus,
        LinkedToNewTransaction,
        NewDocument,
        FlushCache,
        DocumentAdded,
        DocumentUploaded = DocumentAdded,
        DocumentRemoved,
        DocumentDeleted = DocumentRemoved,
        DocumentCountChanged,
        AllDocumentsUnlinked,
        LinkRequest,
        LinkConfirm,
        UnlinkAllRequest,
        Linked = LinkedToNewTransaction,
        Addition = DocumentAdded,
        Removal = DocumentRemoved,
        RefreshInTray,
        UnlinkRequested,
        DocumentsReceived
    }
}
