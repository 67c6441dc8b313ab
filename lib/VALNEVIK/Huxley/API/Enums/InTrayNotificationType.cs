namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayNotificationType
    {
        DocumentAdded,
        DocumentRemoved,
        AllDocumentsUnlinked
    }
}
