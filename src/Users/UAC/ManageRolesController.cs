/*
 * Holds the role list for the roles view and handles abandoning edits, copying, deleting and
 * listing a role's users. The list is built on the first Model access from the context's user
 * roles, skipping roles excluded by ShouldFilterRole, and the first remaining role is selected.
 * Later calls work on that same model, and the role service is created from the context on first
 * use.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;

namespace VALNEVIK.Huxley.UI.Controllers.Users.UAC
{
    public class ManageRolesController : BaseController
    {
        /// <summary>
        /// Stays null until Model is first read, and is then reused.
        /// </summary>
        private UIManageRoles _model;
        private IRoleService _roleService; 

        public IUACUserSelectionContext Context
        {
            get
            {
                return (IUACUserSelectionContext) base.Context;
            }
        }

        public IRoleService RoleService
        {
            get
            {
                return _roleService ?? (_roleService = Context.CreateService<IRoleService>());
            }
        }

        public UIManageRoles Model
        {
            get
            {
                // Built once, so roles added to the context afterwards are not picked up.
                // SelectedRole is null when no roles remain after filtering.
                if (_model == null)
                {
                    _model = new UIManageRoles();

                    foreach (var role in Context.GetUserRoleList())
                    {
                        if (ShouldFilterRole(role))
                        {
                            continue;
                        }

                        _model.Roles.Add(role);
                    }

                    _model.SelectedRole = _model.Roles.FirstOrDefault();
                }

                return _model;
            }
        }

        /// <summary>
        /// A role is hidden only when all three hold: it is the system administrator role, the
        /// region is NZ, and the NZ administrator entitlements feature is off.
        /// </summary>
        private bool ShouldFilterRole(UIUACUserRole role)
        {
            // Exclude System Administrator for NZ Tempo as it can't be edited
            return role.SystemRoleId == SystemRoleId.SystemAdministrator &&
                   Context.IsNzComplianceRegion &&
                   !Context.FeatureIsEnabled(Features.NzSystemAdministratorEntitlements);
        }

        /// <summary>
        /// A new, unsaved role exists only in the list, so it is removed and the selection moves to
        /// the first role. An existing role reverts its fields instead. SelectedRole must be
        /// non-null.
        /// </summary>
        public void AbandonSelectedRoleChanges()
        {
            if (Model.SelectedRole.IsNew)
            {
                Model.Roles.Remove(Model.SelectedRole);
                Model.SelectedRole = Model.Roles.FirstOrDefault();
            }
            else
            {
                Model.SelectedRole.ResetToBusinessObjectValues();
            }
        }

        public void CreateCopyOfSelectedRole()
        {
            // AddNew puts the role into Roles, and here only the name is taken from the source
            // role, with a "Copy of " prefix.
            var newRole = Model.Roles.AddNew();
            newRole.Role = "Copy of " + Model.SelectedRole.Role;
            newRole.IsNew = true;
            Model.SelectedRole = newRole;
        }

        /// <summary>
        /// System roles are ignored. The role leaves the list before the service call, and unsaved
        /// roles never reach the service because they were never stored.
        /// </summary>
        public void DeleteSelectedRole()
        {
            var role = Model.SelectedRole;
            if (role.IsSystemRole == false)
            {
                Model.Roles.Remove(role);
                Model.SelectedRole = Model.Roles.FirstOrDefault();
                if (role.IsNew == false)
                {
                    RoleService.DeleteCustomRole(role.Id);
                }
            }
        }

        public IEnumerable<UIUACUser> GetUsersInRole(UIUACUserRole role)
        {
            // The service is called immediately, but the mapping to UIUACUser copies four fields
            // and runs again on each enumeration.
            return RoleService.GetUsersInRole(role.Id).Select(u => new UIUACUser
                                                                       {
                                                                           UserName = u.UserName,
                                                                           EmailAddress = u.EmailAddress,
                                                                           Id = u.Id,
                                                                           IsActive = u.IsActive
                                                                       });
        }
    }
}
