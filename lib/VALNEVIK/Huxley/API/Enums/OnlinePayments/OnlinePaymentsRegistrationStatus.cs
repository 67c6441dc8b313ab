namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Where a company file stands with the online payments service.</summary>
    public enum OnlinePaymentsRegistrationStatus
    {
        None,
        No,
        NotRegistered,
        NotUsed,
        NotSupported,
        NotEnabled,
        RegistrationInProgress,
        Registered,
        RegistrationComplete,
        SignedUp,
        Pending,
        PendingAfterGrace,
        SetupInProgress,
        ProcessorSetupRequired,
        OrganisationSubmitted,
        OrganisationVerified,
        OrganisationFailed,
        Failed,
        Enabled,
        Activated,
        Active,
        Subscriber,
        Payable,
        SurchargeOnly,
        Restricted,
        Disabling,
        Inactive,
        Deactivated,
        Expired,
        TerminateImmediate
    }
}
