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
        AllDocumentsUnlinked,
        LinkRequest,
        LinkConfirm,
        UnlinkAllRequest
    }
}
