/*
 * Members are numbered from zero in declared order with None first, so a field left unset reads as
 * None. Many names overlap in meaning, and the enum sets no order in which one status may follow
 * another.
 */
namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Where the company file stands with online invoice payments.</summary>
    public enum OnlinePaymentsRegistrationStatus
    {
        None,
        No,
        NotRegistered,
        NotUsed,
        NotSupported,
        NotEnabled,
        Activated,
        Active,
        Deactivated,
        Disabling,
        Enabled,
        Expired,
        Failed,
        Inactive,
        OrganisationFailed,
        OrganisationSubmitted,
        OrganisationVerified,
        Payable,
        Pending,
        PendingAfterGrace,
        ProcessorSetupRequired,
        Registered,
        RegistrationComplete,
        RegistrationInProgress,
        Restricted,
        SetupInProgress,
        SignedUp,
        Subscriber,
        SurchargeOnly,
        TerminateImmediate
    }
}
