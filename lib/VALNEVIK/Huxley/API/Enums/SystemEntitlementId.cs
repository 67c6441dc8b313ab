namespace VALNEVIK.Huxley.API.Enums
{
    public enum SystemEntitlementId
    {
        None,
        SeeHistoryRecords
    }
}
