/*
 * Pairs a system entitlement with a read-only flag, as one grant that a role carries.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Core.Security
{
    /// <summary>An entitlement a role grants.</summary>
    public class Entitlement
    {
        public SystemEntitlementId SystemEntitlement { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
