/*
 * Panel for editing one role: its name and its entitlements, one entitlement group at a time, with
 * edits written straight into the controller's model. The group box picks which of the model's
 * entitlements are listed, and ticking one sets its Checked flag. Save Role asks the controller to
 * save. With no saved callback, the panel also lists the context's roles and shows whichever one
 * is selected.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A role's name and its entitlements, shown a group at a time and ticked where the role may
    /// change them; Save keeps them. Opened on its own, it lists the file's roles to choose from.
    /// </summary>
    public class RoleDetailsPanel : Panel
    {
        private readonly ManageRoleDetailsController _details;
        private readonly TextBox _name = new TextBox { Width = 250, Name = "RoleName" };
        /// <summary>
        /// Row i of this list is FilteredEntitlements[i], because ShowEntitlements fills it in that
        /// order.
        /// </summary>
        private readonly CheckedListBox _entitlements = new CheckedListBox { Width = 300, Height = 200, Name = "Entitlements", CheckOnClick = true, DisplayMember = "Name" };

        public RoleDetailsPanel(ManageRoleDetailsController details, IMessageBoxAlert alert, Action saved)
        {
            _details = details;
            Dock = DockStyle.Fill;
            // The box gets its own BindingContext so its enum data source binds before the panel
            // has a parent.
            var group = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Name = "EntitlementGroup", DataSource = Enum.GetValues(typeof(EntitlementGroup)), BindingContext = new BindingContext() };
            group.SelectedIndexChanged += (s, e) =>
            {
                // The model's filter changes first, so ShowEntitlements lists the new group.
                details.Model.SelectedEntitlementGroup = (EntitlementGroup)group.SelectedItem;
                ShowEntitlements();
            };
            // Skips the write when the text already matches, as happens when ShowRole sets it, and
            // when no role is selected.
            _name.TextChanged += (s, e) => { if (details.Model.SelectedRole != null && details.Model.SelectedRole.Role != _name.Text) details.Model.SelectedRole.Role = _name.Text; };
            // ItemCheck fires before the tick changes, so NewValue is the state being set.
            _entitlements.ItemCheck += (s, e) => details.Model.FilteredEntitlements[e.Index].Checked = e.NewValue == CheckState.Checked;
            var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            fields.Controls.Add(new Label { Text = "Role", AutoSize = true });
            fields.Controls.Add(_name);
            fields.Controls.Add(new Label { Text = "Entitlements of", AutoSize = true });
            fields.Controls.Add(group);
            fields.Controls.Add(new Label { Text = "Entitlements", AutoSize = true });
            fields.Controls.Add(_entitlements);
            ScreenPanels.AddButton(fields, "Save Role", () => ScreenPanels.Perform(alert, "Role Details", () =>
            {
                if (details.Save())
                {
                    saved?.Invoke();
                    // The list is rebuilt after a save so it shows the model's entitlements as
                    // they now stand.
                    ShowEntitlements();
                }
            }));
            Controls.Add(fields);
            // A null callback means the panel is used on its own, so it adds its own role list on
            // the left.
            if (saved == null)
            {
                var roles = new ListBox { Dock = DockStyle.Left, Width = 180, Name = "Roles", DisplayMember = "Role", DataSource = details.Context.GetUserRoleList().ToList() };
                roles.SelectedIndexChanged += (s, e) => ShowRole(roles.SelectedItem as UIUACUserRole);
                Controls.Add(roles);
                // Shows the first role at once. With no roles, the panel shows nothing.
                ShowRole(roles.SelectedItem as UIUACUserRole);
            }
        }

        /// <summary>Shows the role's name and entitlements.</summary>
        public void ShowRole(UIUACUserRole role)
        {
            _details.Model.SelectedRole = role;
            _name.Text = role?.Role ?? string.Empty;
            // A system role's name cannot be edited, and with no role the box is disabled.
            _name.Enabled = role != null && !role.IsSystemRole;
            ShowEntitlements();
        }

        private void ShowEntitlements()
        {
            _entitlements.Items.Clear();
            foreach (var entitlement in _details.Model.FilteredEntitlements)
            {
                _entitlements.Items.Add(entitlement, entitlement.Checked);
            }
            // Entitlements are listed even when they cannot be changed, but then the list is
            // disabled.
            _entitlements.Enabled = _details.Model.AllowChangeEntitlements;
        }
    }
}
