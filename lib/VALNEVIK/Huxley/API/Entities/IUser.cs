/*
 * Contract for a company-file user: name, active and system flags, role ids and system roles,
 * e-mail, identity, advisor, online administrator and read-only flags, plus an entitlement check.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A user of the company file.</summary>
    public interface IUser : IAggregateRoot
    {
        string UserName { get; }
        bool IsActive { get; set; }
        bool IsSystem { get; }
        IList<int> RoleIds { get; }
        IList<SystemRoleId> SystemRoles { get; }
        string EmailAddress { get; set; }
        string DecodedMydotIdentity { get; set; }
        bool IsAdvisor { get; }
        bool IsOnlineAdministrator { get; set; }
        bool IsReadOnly { get; set; }
        /// <summary>
        /// Returns a HasEntitlement value rather than a bool for one entitlement id.
        /// </summary>
        HasEntitlement HasEntitlement(SystemEntitlementId entitlement);
    }
}
