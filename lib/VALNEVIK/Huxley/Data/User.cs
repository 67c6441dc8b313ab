/*
 * A user of the company file with its sign-in details, flags and role ids; entitlements and system
 * roles are kept beside them but left out of JSON. HasEntitlement reads only the Entitlements
 * list, so until that list is filled every entitlement answers No.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class User : IUserLookup, IBusinessObject, IUser
    {
        public int Id { get; set; }
        /// <summary>
        /// Id 0 marks a user not yet stored.
        /// </summary>
        public bool IsNew => Id == 0;
        public string UserName { get; set; }
        /// <summary>
        /// A new user starts active.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public bool IsSystem { get; set; }
        /// <summary>
        /// Starts as an empty list, not null, so callers can add role ids at once.
        /// </summary>
        public IList<int> RoleIds { get; set; } = new List<int>();
        public string EmailAddress { get; set; }
        public string DecodedMydotIdentity { get; set; }
        public bool IsAdvisor { get; set; }
        public bool IsOnlineAdministrator { get; set; }
        public bool IsReadOnly { get; set; }
        public string PasswordHash { get; set; }
        public string PasswordSalt { get; set; }

        /// <summary>What the user's roles grant; filled from the roles when the user is read, not stored.</summary>
        [JsonIgnore]
        public List<SystemEntitlementId> Entitlements { get; set; } = new List<SystemEntitlementId>();

        /// <summary>The system roles of the user's roles; filled with the entitlements, not stored.</summary>
        [JsonIgnore]
        public IList<SystemRoleId> SystemRoles { get; set; } = new List<SystemRoleId>();

        public HasEntitlement HasEntitlement(SystemEntitlementId entitlement)
        {
            // A duplicate in Entitlements changes nothing: Contains is true either way.
            return Entitlements.Contains(entitlement) ? API.Enums.HasEntitlement.Yes : API.Enums.HasEntitlement.No;
        }
    }
}
