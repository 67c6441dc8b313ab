namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayNotificationType
    {
        LinkedToNewTransaction,
        NewDocument,
        FlushCache,
        DocumentAdded,
        DocumentRemoved,
        AllDocumentsUnlinked
    }
}
