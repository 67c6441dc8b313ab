/*
 * Keeps the roles of the company file and the entitlements each role grants. Making the service
 * adds any missing system role, with the entitlements the metadata marks as its defaults. Custom
 * roles are created, renamed and deleted here. Entitlements change only through
 * UpdateEntitlementsForRole, because UpdateItem puts the stored ones back. Deleting a custom role
 * first takes it off every user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Core.Security;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The roles of the company file; a file starts with the system roles and their default entitlements.</summary>
    public class RoleService : StoreService<IRole, Role>, IRoleService
    {
        public RoleService(CompanyFileDatabase database) : base(database)
        {
            // Runs on every construction, so each new service checks the file, saving only when a
            // role was added.
            EnsureSystemRoles(database);
        }

        /// <summary>Adds each system role the file lacks, with the entitlements it starts with.</summary>
        public static void EnsureSystemRoles(CompanyFileDatabase database)
        {
            var roles = database.Table<Role>();
            // A system role counts as present by its SystemRoleId, whatever its name; ToList fixes
            // the list before any roles are added.
            var missing = DefaultRoleEntitlements.SystemRoleNames.Where(n => roles.All(r => r.SystemRoleId != n.Key)).ToList();
            foreach (var name in missing)
            {
                roles.Add(new Role
                {
                    Id = database.NextId<Role>(),
                    Name = name.Value,
                    SystemRoleId = name.Key,
                    Entitlements = DefaultRoleEntitlements.EntitlementMetadata.Where(m => m.DefaultRoles.Contains(name.Key))
                        .Select(m => new Entitlement { SystemEntitlement = m.SystemEntitlement }).ToList()
                });
            }
            // No save happens when nothing was missing.
            if (missing.Any())
            {
                database.Save();
            }
        }

        public IEnumerable<Entitlement> GetEntitlementsForRole(int roleId)
        {
            var role = Records.FirstOrDefault(r => r.Id == roleId);
            // An unknown role id gives an empty sequence.
            return role == null ? Enumerable.Empty<Entitlement>() : Database.Copy(role).Entitlements;
        }

        public IRole CreateRole(string name, IList<Entitlement> entitlements)
        {
            // The name is trimmed before validation; a null entitlements list makes ToList throw.
            return InsertItem(new Role { Name = name?.Trim(), Entitlements = entitlements.ToList() });
        }

        public void UpdateEntitlementsForRole(IList<Entitlement> entitlements, int roleId)
        {
            // First throws when no role has the id, and the list is saved without running
            // Validate.
            Records.First(r => r.Id == roleId).Entitlements = entitlements.ToList();
            Database.Save();
        }

        /// <summary>Deletes a role its users made, taking it from every user in it; system roles stay.</summary>
        public void DeleteCustomRole(int roleId)
        {
            var role = Records.FirstOrDefault(r => r.Id == roleId);
            // Unknown ids and system roles are left alone.
            if (role == null || role.SystemRoleId != SystemRoleId.None)
            {
                return;
            }
            foreach (var user in Database.Table<User>())
            {
                // The role is taken off users first, so no user keeps a role that is gone.
                user.RoleIds.Remove(roleId);
            }
            DeleteItem(roleId);
        }

        public IEnumerable<IUser> GetUsersInRole(int roleId)
        {
            return Database.Table<User>().Where(u => u.RoleIds.Contains(roleId)).Select(Database.Copy).ToList();
        }

        /// <summary>Keeps a system role's kind and entitlements when its name is changed.</summary>
        public override IRole UpdateItem(IRole item, out IEnumerable<IValidationResult> results)
        {
            var stored = Records.FirstOrDefault(r => r.Id == item.Id);
            var changed = (Role)item;
            if (stored != null)
            {
                // Only the name and other fields can change here; the stored kind and entitlements
                // replace whatever the caller sent.
                changed.SystemRoleId = stored.SystemRoleId;
                changed.Entitlements = stored.Entitlements;
            }
            return base.UpdateItem(changed, out results);
        }

        protected override IEnumerable<IValidationResult> Validate(IRole item)
        {
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(IRole.Name), "A role name is required.", ValidationCodes.CommonRules.StringRequiredNotWhitespace);
            }
            else if (Records.Any(r => r.Id != item.Id && string.Equals(r.Name, item.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                // The trimmed name is compared ordinally, ignoring case, so a role named admin
                // clashes with Admin.
                yield return new ValidationResult(Severity.Error, nameof(IRole.Name), "This role name is already used.");
            }
        }
    }
}
