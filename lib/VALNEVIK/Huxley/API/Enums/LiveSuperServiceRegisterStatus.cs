namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Whether the company is registered with the online superannuation payment service.</summary>
    public enum LiveSuperServiceRegisterStatus
    {
        NotRegistered,
        Registered,
        NotNow,
        NoRegisteredService
    }
}
