/*
 * Three lowercase phrase constants about logon and credential failures, visible only inside this
 * assembly.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    internal static class HelperStringConstants
    {
        public const string LogonFailure = "logon failure";
        public const string TrustRelationship = "the trust relationship";
        public const string UsernameOrPassword = "user name or password";
    }
}
