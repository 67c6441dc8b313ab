using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Core.Security
{
    /// <summary>Where an entitlement is listed and which of the file's own roles hold it from the start.</summary>
    public class EntitlementMetadata
    {
        public EntitlementMetadata(SystemEntitlementId systemEntitlement, EntitlementGroup group, params SystemRoleId[] defaultRoles)
        {
            SystemEntitlement = systemEntitlement;
            Group = group;
            DefaultRoles = defaultRoles;
        }

        public SystemEntitlementId SystemEntitlement { get; }
        public EntitlementGroup Group { get; }
        public SystemRoleId[] DefaultRoles { get; }
    }
}
