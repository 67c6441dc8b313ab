/*
 * Two-valued entitlement check result, with No as the zero default.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum HasEntitlementResult
    {
        No,
        Yes
    }
}
