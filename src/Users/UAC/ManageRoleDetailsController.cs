/*
 * Drives the role-details view. When the model's selected role changes, it loads that role's
 * entitlements from the role service, matches them against the default entitlement metadata, sets
 * their read-only state and rebuilds the filtered list for the selected entitlement group. Changes
 * to the entitlements or to the selected group only re-run the filter. Save either creates a new
 * role with its checked entitlements or updates an existing role and its entitlements. It then
 * reloads the entitlements and raises RolesChanged, and validation failures are shown through the
 * message box alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Core.Security;
using VALNEVIK.Huxley.UI.API.Utilities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Users.UAC
{
    public class ManageRoleDetailsController : BaseController
    {
        /// <summary>
        /// Used only by Save to show validation errors, and can be passed in so the alert can be
        /// replaced.
        /// </summary>
        private readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Stays null until RoleService is first read.
        /// </summary>
        private IRoleService _roleService;

        public ManageRoleDetailsController()
            : this(new MessageBoxAlert())
        {
        }
        
        public ManageRoleDetailsController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
            Model = new UIManageRoleDetails();
            // These subscriptions route model changes into the loading and filtering methods below
            // for the controller's whole lifetime.
            Model.SelectedRoleChanged += Model_SelectedRoleChanged;
            Model.SelectedEntitlementGroupChanged += Model_SelectedEntitlementGroupChanged;
            Model.EntitlementsChanged += Model_EntitlementsChanged;
        }

        private void Model_EntitlementsChanged(object sender, EventArgs e)
        {
            ApplyEntitlementFilter();
        }

        private void Model_SelectedEntitlementGroupChanged(object sender, EventArgs e)
        {
            ApplyEntitlementFilter();
        }

        public event EventHandler RolesChanged;

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnRolesChanged()
        {
            var rolesChanged = RolesChanged;
            if (rolesChanged != null)
            {
                rolesChanged(this, EventArgs.Empty);
            }
        }

        public IUACUserSelectionContext Context
        {
            get
            {
                // The base context must implement IUACUserSelectionContext, or this cast throws
                // InvalidCastException.
                return (IUACUserSelectionContext) base.Context;
            }
        }

        public UIManageRoleDetails Model { get; private set; }

        private void Model_SelectedRoleChanged(object sender, EventArgs e)
        {
            // LoadEntitlements returns false only when no role is selected; Entitlements is then
            // an empty list and nothing further is applied.
            if (!LoadEntitlements())
            {
                return;
            }

            ApplyCheckboxReadOnly(!Model.AllowChangeEntitlements);
            ApplyEntitlementFilter();
        }

        /// <summary>
        /// When a role is selected, the entitlements are sorted by Name. When no role is selected,
        /// Entitlements becomes an empty list rather than null.
        /// </summary>
        private bool LoadEntitlements()
        {
            // this flag lets the caller decided something went wrong and handle appropriately
            bool success = false;

            var entitlements = new List<UIEntitlement>();
            if (Model.SelectedRole != null)
            {
                var currentEntitlements = GetRoleEntitlements(Model.SelectedRole.Id);
                // A null or empty result still counts as success, and the role simply shows no
                // entitlements.
                if (currentEntitlements != null && currentEntitlements.Any())
                {
                    entitlements.AddRange(currentEntitlements.OrderBy(a => a.Name));
                }
                success = true;
            }

            Model.Entitlements = entitlements;
            return success;
        }

        

        public IRoleService RoleService
        {
            get
            {
                // The service is created from Context once and reused, so Context must be set
                // before the first access.
                return _roleService ?? (_roleService = Context.CreateService<IRoleService>());
            }
        }

        public void ApplyEntitlementFilter()
        {
            // With no selected role, FilteredEntitlements is left untouched.
            if (Model.SelectedRole == null)
            {
                return;
            }

            // swap lists to update the display
            Model.FilteredEntitlements.Clear();

            // Because the clear comes before this check, the display is emptied even when no
            // entitlements are loaded.
            if (Model.Entitlements == null)
            {
                return;
            }

            foreach (var item in GetEntitlementsForProduct(Model.SelectedEntitlementGroup))
            {
                Model.FilteredEntitlements.Add(item);
            }
        }

        /// <summary>
        /// An entitlement is kept when CanDisplay accepts the group together with the current
        /// ProductCode and ComplianceRegion pair.
        /// </summary>
        private IEnumerable<UIEntitlement> GetEntitlementsForProduct(VALNEVIK.Huxley.API.Enums.EntitlementGroup entitlementGroup)
        {
            return Model.Entitlements
                .Where(a => a.CanDisplay(
                    entitlementGroup,
                    new Tuple<VALNEVIK.Huxley.API.Configuration.ProductCode, VALNEVIK.Huxley.API.Configuration.ComplianceRegion>(ProductCode, ComplianceRegion))
                        );
        }

        /// <summary>
        /// The loop walks the default metadata, not the service results. Each non-None default
        /// entry produces one UIEntitlement, with a null service entitlement when the role lacks
        /// it, and service entitlements missing from the defaults are dropped. For example,
        /// defaults A, B and None with service results B and C give A (no service match) and B
        /// (matched).
        /// </summary>
        public List<UIEntitlement> GetRoleEntitlements(int roleId)
        {
            var serviceEntitlements = RoleService.GetEntitlementsForRole(roleId).ToList();

            //match the service entitlements with the configured model entitlements
            var entitlements = new List<UIEntitlement>();
            foreach (EntitlementMetadata defaultEntitlement in DefaultRoleEntitlements.EntitlementMetadata)
            {
                var enumEntitlementId = defaultEntitlement.SystemEntitlement;
                if (enumEntitlementId == VALNEVIK.Huxley.API.Enums.SystemEntitlementId.None) continue;

                var serviceEntitlement = serviceEntitlements.FirstOrDefault(a => a.SystemEntitlement == enumEntitlementId);
                var formattedEntitlementName = enumEntitlementId.GetLocalisedText(ProductProfile);
                // The hover help is looked up by the "UserAccess" key, the entitlement name, the
                // region and the numeric product code.
                var hoverHelp = HoverHelpManager.GetHoverHelp("UserAccess", enumEntitlementId.ToString(), ComplianceRegion.ToString(), ((int)ProductCode).ToString());

                entitlements.Add(new UIEntitlement(
                                     enumEntitlementId,
                                     serviceEntitlement,
                                     defaultEntitlement,
                                     formattedEntitlementName,
                                     hoverHelp
                                     ));
            }

            return entitlements.ToList();
        }

        /// <summary>
        /// This sets every loaded entitlement, not only the filtered ones, and expects
        /// Model.Entitlements to be non-null.
        /// </summary>
        public void ApplyCheckboxReadOnly(bool applyReadOnly)
        {
            foreach (var item in Model.Entitlements)
            {
                var entitlement = item;
                entitlement.ReadOnly = applyReadOnly;
            }
        }

        public void CheckAllNone(VALNEVIK.Huxley.API.Enums.EntitlementGroup entitlementGroup)
        {
            // If there are 1+ unchecked entitlements of this group then this method should check all the items of the group
            // Otherwise it should uncheck all entitlements of this group
            var targetResult = !IsEntitlementGroupChecked(entitlementGroup).GetValueOrDefault();
            
            // The new state is written to every item currently in FilteredEntitlements.
            foreach (var item in Model.FilteredEntitlements)
            {
                var entitlement = item;
                entitlement.Checked = targetResult;
            }
        }

        public bool Save()
        {
            // When nothing changed, no service call is made and the save counts as successful.
            if (!IsDirty)
            {
                return true;
            }

            var currentChangedEntitlements = new List<Entitlement>();
            // Only checked, non-None entitlements are collected, so the list describes the full
            // set the role should grant, and unchecked ones are left out.
            foreach (var item in Model.Entitlements.Where(a => a.Checked && a.SystemEntitlement != VALNEVIK.Huxley.API.Enums.SystemEntitlementId.None).ToList())
            {
                currentChangedEntitlements.Add(new Entitlement()
                {
                    SystemEntitlement = item.SystemEntitlement,
                    IsReadOnly = item.IsReadOnly,
                });
            }

            var model = Model.SelectedRole;

            try
            {
                // either save existing or a new one
                if (model.IsNew)
                {
                    // A new role is created together with its entitlements in one call. The
                    // returned id and business object are then adopted, and clearing IsNew makes
                    // the next save take the update path.
                    var role = RoleService.CreateRole(model.Role, currentChangedEntitlements);
                    model.Id = role.Id;
                    model.IsNew = false;
                    model.InjectBusinessObject(role);
                }
                else
                {
                    // For an existing role, the role fields and its entitlements are sent
                    // separately, each only when its own changes are pending.
                    if (model.IsDirty)
                    {
                        model.ApplyChangesToBusinessObject();
                        var updatedRole = RoleService.UpdateItem(model.BusinessObject);
                        model.InjectBusinessObject(updatedRole);
                    }

                    if (EntitlementsAreDirty)
                    {
                        RoleService.UpdateEntitlementsForRole(currentChangedEntitlements, model.Id);
                    }
                }

                // reload entitlements. Nice to have for new item, but essential for existing item where some may have been dropped
                LoadEntitlements();
                // The reload builds new UIEntitlement objects, so the read-only state has to be
                // applied again, and listeners are notified only after the save succeeded.
                ApplyCheckboxReadOnly(!Model.AllowChangeEntitlements);
                OnRolesChanged();
            }
            catch (HuxleyValidationException ex)
            {
                // A blank or whitespace-only role name gets a dedicated message with "role name"
                // inserted. Other failures show the localised validation text. In both cases false
                // is returned and RolesChanged is not raised.
                if (ex.ValidationResults.Any(a => a.Code == ValidationCodes.CommonRules.StringRequiredNotWhitespace))
                {
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, string.Format(Languages.Enum_ValidationCodes_CommonRules_StringRequiredNotWhitespace, "role name"));
                }
                else
                {
                    _messageBoxAlert.Show(MessageBoxAlertType.Error, ex.GetLocalisedValidationResultText(ProductProfile));
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each entitlement is reverted, then read-only and filtering are reapplied so the view
        /// matches the reverted values.
        /// </summary>
        public void AbandonEntitlementChanges()
        {
            foreach (var item in Model.Entitlements)
            {
                item.ResetToBusinessObjectValues();
            }

            ApplyCheckboxReadOnly(!Model.AllowChangeEntitlements);
            ApplyEntitlementFilter();
        }

        public bool IsDirty
        {
            get
            {
                // Because && binds tighter than ||, this reads as (role selected and role dirty)
                // or entitlements dirty.
                return Model.SelectedRole != null && Model.SelectedRole.IsDirty || EntitlementsAreDirty;
            }
        }

        private bool EntitlementsAreDirty
        {
            get
            {
                if (Model.Entitlements != null)
                {
                    return Model.Entitlements.Any(a => a.IsDirty);
                }

                // no entitlements loaded so not dirty
                return false;
            }
        }

        /// <summary>
        /// This is a tri-state answer for the group. It is true when every filtered entitlement is
        /// checked, including when the group has none. It is null when only some are checked, for
        /// example 2 of 5. It is false when none are checked or no entitlements are loaded.
        /// </summary>
        public bool? IsEntitlementGroupChecked(VALNEVIK.Huxley.API.Enums.EntitlementGroup entitlementGroup)
        {
            if (Model.Entitlements == null)
            {
                return false;
            }

            var entitlements = GetEntitlementsForProduct(entitlementGroup).ToList();

            int checkedCount = entitlements.Count(a => a.Checked);
            int totalCount = entitlements.Count();

            if (checkedCount == totalCount)
            {
                return true;
            }

            if (checkedCount > 0)
            {
                return null;
            }

            return false;
        }
    }
}
