/*
 * Shared state for the role management screen. Each setter stores its value and then raises its
 * event with no equality check, so assigning the same role or group again still fires.
 * FilteredEntitlements is never filled by this class, so whatever handles the events has to
 * rebuild it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users.UAC
{
    /// <summary>One role's entitlements, those of the chosen group shown, and events when either choice changes.</summary>
    public class UIManageRoleDetails
    {
        private UIUACUserRole _selectedRole;
        private EntitlementGroup _selectedEntitlementGroup;
        /// <summary>
        /// Null until first assigned.
        /// </summary>
        private List<UIEntitlement> _entitlements;

        /// <summary>
        /// Raised after the field is set, so handlers read the new value.
        /// </summary>
        public event EventHandler SelectedRoleChanged;
        public event EventHandler SelectedEntitlementGroupChanged;
        public event EventHandler EntitlementsChanged;

        public UIUACUserRole SelectedRole
        {
            get { return _selectedRole; }
            set
            {
                _selectedRole = value;
                SelectedRoleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public EntitlementGroup SelectedEntitlementGroup
        {
            get { return _selectedEntitlementGroup; }
            set
            {
                _selectedEntitlementGroup = value;
                SelectedEntitlementGroupChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public List<UIEntitlement> Entitlements
        {
            get { return _entitlements; }
            set
            {
                _entitlements = value;
                EntitlementsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A BindingList, so views are notified as items are added or removed.
        /// </summary>
        public BindingList<UIEntitlement> FilteredEntitlements { get; } = new BindingList<UIEntitlement>();

        /// <summary>The administrator roles always keep every entitlement.</summary>
        public bool AllowChangeEntitlements => SelectedRole != null
            && SelectedRole.SystemRoleId != SystemRoleId.Administrator
            && SelectedRole.SystemRoleId != SystemRoleId.SystemAdministrator;
    }
}
