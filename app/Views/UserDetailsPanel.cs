/*
 * Panel for editing one user account through UACUserDetailsController. ShowUser loads a user, or a
 * blank new one, into the boxes and role list and clears the dirty flag. Any typing or ticking
 * sets it again. Save checks the user ID, roles and administrator rule in turn and shows the first
 * refusal, otherwise hands the values to the controller. Through IKeepsChanges, a host can ask
 * whether there are unsaved edits and keep or drop them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// A user's details: user ID (for a new user), password, whether inactive, and the roles
    /// ticked; Save keeps a new user or the changes to one, once the controller finds the user ID
    /// valid and an active user has a role. What is typed or ticked is unsaved (the controller's IsDirty) until Save clears it.
    /// </summary>
    public class UserDetailsPanel : Panel, IKeepsChanges
    {
        private readonly UACUserDetailsController _details;
        private readonly IMessageBoxAlert _alert;
        private readonly TextBox _userName = new TextBox { Width = 250, Name = "UserId" };
        private readonly TextBox _password = new TextBox { Width = 250, Name = "Password", UseSystemPasswordChar = true };
        private readonly CheckBox _inactive = new CheckBox { Text = "Inactive", AutoSize = true, Name = "Inactive" };
        /// <summary>
        /// Row i of this list is _roleList[i], because ShowUser fills it in that order.
        /// </summary>
        private readonly CheckedListBox _roles = new CheckedListBox { Width = 250, Height = 140, Name = "Roles", CheckOnClick = true, DisplayMember = "Role" };
        /// <summary>
        /// Replaced on each ShowUser with the controller's role list, and the ticks are written
        /// straight into its items.
        /// </summary>
        private IList<UIUACUserRole> _roleList = new List<UIUACUserRole>();
        /// <summary>
        /// True for a blank new user. It enables the user ID box and is passed to SaveUser.
        /// </summary>
        private bool _isNew;

        public UserDetailsPanel(UACUserDetailsController details, IMessageBoxAlert alert, Action<string> saved)
        {
            _details = details;
            _alert = alert;
            Dock = DockStyle.Fill;
            EventHandler changed = (s, e) => _details.IsDirty = true;
            _roles.ItemCheck += (s, e) => { _roleList[e.Index].Checked = e.NewValue == CheckState.Checked; changed(s, e); };
            _userName.TextChanged += changed;
            _password.TextChanged += changed;
            _inactive.CheckedChanged += changed;
            var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            fields.Controls.Add(new Label { Text = "User ID", AutoSize = true });
            fields.Controls.Add(_userName);
            fields.Controls.Add(new Label { Text = "Password", AutoSize = true });
            fields.Controls.Add(_password);
            fields.Controls.Add(new Label { Text = "Roles", AutoSize = true });
            fields.Controls.Add(_roles);
            fields.Controls.Add(_inactive);
            ScreenPanels.AddButton(fields, "Save User", () => ScreenPanels.Perform(alert, "User Details", () =>
            {
                var name = _userName.Text.Trim();
                if (Save(name))
                {
                    saved?.Invoke(name);
                    // Reloading by name turns a just-created user into an existing one, so the ID
                    // box becomes locked.
                    ShowUser(name);
                }
            }));
            Controls.Add(fields);
            ShowUser(string.Empty);
        }

        /// <summary>Shows the user of that name, or a new user for none.</summary>
        public void ShowUser(string userName)
        {
            // An empty name and the selection list's new-user placeholder both mean a new user.
            _isNew = string.IsNullOrEmpty(userName) || userName == UACUserSelectionController.NewUserPlaceholderName;
            _details.SelectedUserName = _isNew ? string.Empty : userName;
            // The roles are read anew, so roles made since are offered.
            _details.ClearRoleList();
            _roleList = _details.UserRoleList;
            // Filling the boxes raises their change handlers and sets IsDirty, which is why it is
            // reset at the end.
            _userName.Text = _details.User.UserName;
            _userName.Enabled = _isNew;
            _password.Text = string.Empty;
            _inactive.Checked = _details.User.IsInActive;
            _roles.Items.Clear();
            foreach (var role in _roleList)
            {
                _roles.Items.Add(role, role.Checked);
            }
            _details.IsDirty = false;
        }

        public bool IsChanged => _details.IsDirty;

        public bool SaveChanges() => Save(_userName.Text.Trim());

        /// <summary>
        /// Only the flag is cleared. The boxes keep what was typed until ShowUser runs again.
        /// </summary>
        public void DropChanges() => _details.IsDirty = false;

        private bool Save(string name)
        {
            // The controller is told whether the user is inactive before its checks run.
            _details.IsInactive = _inactive.Checked;
            // The checks run in order, and only the first failing one is reported.
            string refusal = !_details.IsValidUserID(name) ? "A user ID has 1 to 25 characters and is not (SYSTEM)."
                : !_details.CanSave ? "An active user needs at least one role."
                : !_details.ValidateAdministratorHasAdminRole(name) ? "The Administrator keeps the Administrator role." : null;
            if (refusal != null)
            {
                _alert.Show(MessageBoxAlertType.Error, refusal, "User Details");
                return false;
            }
            _details.User.IsInActive = _inactive.Checked;
            // When the box is empty, Password is set to UACUserDetailsController.FakePassword.
            // SaveUser still gets the box's text as typed.
            _details.Password = _password.Text.Length == 0 ? UACUserDetailsController.FakePassword : _password.Text;
            return _details.SaveUser(name, _password.Text, null, _isNew);
        }
    }
}
