namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>How far the company file has come in signing up for online invoice payments.</summary>
    public enum OnlinePaymentsRegistrationStatus
    {
        No,
        NotRegistered,
        Enabled,
        Payable,
        Registered,
        Deactivated,
        Subscriber,
        PendingAfterGrace
    }
}
