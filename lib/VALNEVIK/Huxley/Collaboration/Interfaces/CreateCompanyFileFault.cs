/*
 * Lists why a company file is refused. The members have no explicit values, so each is numbered by
 * its position from 0, and inserting one renumbers every later member wherever those numbers are
 * stored or sent.
 */
namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>Why the online service refused to make or upload a company file.</summary>
    public enum CreateCompanyFileFault
    {
        ActivationFailed,
        AttachmentFileNotFound,
        CloudAccessDeniedForIndividual,
        CompanyDisplayNameNotUnique,
        ConversionFileNotFound,
        ExistingCloudActivity,
        InsufficientEntitlements,
        InvalidSerialNumber,
        InvalidSerialNumberForComplianceRegion,
        InvalidSerialNumberNameMismatch,
        NoCloudAccessEntitlement,
        NonSubscriptionAdminSerialNumber,
        NotSupportedInCountry,
        NotSupportedProduct,
        SubscriptionExpired,
        SubscriptionNotActive,
        SubscriptionSuspended,
        Unauthorized
    }
}
