/*
 * A read-only view of one country's portal addresses, told apart by Name and filled in by the
 * configuration element that implements it.
 */
namespace VALNEVIK.Huxley.Utilities.Configuration
{
    /// <summary>The addresses of the customer portal for one country.</summary>
    public interface IValnevikPortalCountryConfiguration
    {
        string Name { get; }
        string CloudResetPasswordUrl { get; }
        string GracePeriodUrl { get; }
        string PostGracePeriodUrl { get; }
        string ExpiredUrl { get; }
        string SuspendedUrl { get; }
        string NewEntitlementUrl { get; }
        string CheckinOnInactiveSubscriptionUrl { get; }
    }
}
