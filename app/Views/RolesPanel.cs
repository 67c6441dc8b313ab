using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// Manage roles: the file's roles, and the details of the one chosen; Copy Role adds a role
    /// named after the chosen one, Delete Role takes a role users made away; the chosen role's changes unsaved are its details' (IsDirty), dropped by AbandonSelectedRoleChanges
    /// (a copy unsaved leaves the list) and AbandonEntitlementChanges, and asked about before another role is chosen or copied.
    /// </summary>
    public class RolesPanel : Panel, IKeepsChanges
    {
        private readonly ManageRolesController _manage;
        private readonly ManageRoleDetailsController _details;

        public RolesPanel(ManageRolesController manage, IMessageBoxAlert alert)
        {
            Dock = DockStyle.Fill;
            var details = new ManageRoleDetailsController(alert);
            _details = details;
            _manage = manage;
            details.InitializeController(UIContextFactory.ForController(manage.Context, typeof(ManageRoleDetailsController)), manage.EntInfo);
            Disposed += (s, e) => details.Dispose();
            var roles = new ListBox { Dock = DockStyle.Left, Width = 180, Name = "Roles", DisplayMember = "Role", DataSource = manage.Model.Roles };
            var panel = new RoleDetailsPanel(details, alert, () => roles.Refresh());
            var asking = false;
            roles.SelectedIndexChanged += (s, e) =>
            {
                // The role shown, if still listed, is left only once its changes are saved or dropped; kept, it is chosen again.
                // The list's stir while a copy asked about is saved or dropped (its selection cleared) is no new choice: it asks nothing more, and the role chosen stays chosen.
                var shown = details.Model.SelectedRole;
                var chosen = roles.SelectedItem as UIUACUserRole;
                if (chosen == shown || asking)
                {
                    return;
                }
                manage.Model.SelectedRole = shown;
                asking = true;
                var stays = manage.Model.Roles.Contains(shown) && !ScreenPanels.Leaves(this, alert, "Manage Roles");
                asking = false;
                if (stays)
                {
                    roles.SelectedItem = shown;
                    return;
                }
                manage.Model.SelectedRole = chosen;
                panel.ShowRole(chosen);
                roles.SelectedItem = chosen;
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            ScreenPanels.AddButton(buttons, "Copy Role", () =>
            {
                if (!ScreenPanels.Leaves(this, alert, "Manage Roles"))
                {
                    return;
                }
                manage.CreateCopyOfSelectedRole();
                roles.SelectedItem = manage.Model.SelectedRole;
            });
            ScreenPanels.AddButton(buttons, "Delete Role", () => ScreenPanels.Perform(alert, "Manage Roles", () =>
            {
                manage.DeleteSelectedRole();
                roles.SelectedItem = manage.Model.SelectedRole;
                panel.ShowRole(manage.Model.SelectedRole);
            }));
            Controls.Add(panel);
            Controls.Add(roles);
            Controls.Add(buttons);
            panel.ShowRole(manage.Model.SelectedRole);
        }

        public bool IsChanged => _details.IsDirty;

        public bool SaveChanges() => _details.Save();

        public void DropChanges()
        {
            _manage.AbandonSelectedRoleChanges();
            _details.AbandonEntitlementChanges();
        }
    }
}
