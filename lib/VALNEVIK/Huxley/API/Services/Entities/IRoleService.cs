/*
 * Reads and replaces a role's entitlements by role id and creates a role from a name and
 * entitlement list. It also deletes custom roles by id and lists the users in a role.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Core.Security;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The roles of the company file and the entitlements each grants.</summary>
    public interface IRoleService : IBusinessObjectService<IRole>
    {
        IEnumerable<Entitlement> GetEntitlementsForRole(int roleId);
        IRole CreateRole(string name, IList<Entitlement> entitlements);
        void UpdateEntitlementsForRole(IList<Entitlement> entitlements, int roleId);
        void DeleteCustomRole(int roleId);
        IEnumerable<IUser> GetUsersInRole(int roleId);
    }
}
