using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Users.UAC;
using VALNEVIK.Huxley.UI.Model.Facades.Users.UAC;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// User access: the file's users, and the details of the one chosen (a new one after New
    /// User); Delete User takes the chosen one away, and Manage Roles opens the roles screen. Another user
    /// chosen with the changes to the one shown unsaved asks to save them first (ScreenPanels.Leaves).
    /// </summary>
    public class UserAccessPanel : Panel
    {
        private readonly UACUserSelectionController _users;
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Left, Width = 180, Name = "Users", DisplayMember = "UserName" };
        private readonly UACUserDetailsController _details = new UACUserDetailsController();

        public UserAccessPanel(UACUserSelectionController users, IMessageBoxAlert alert)
        {
            _users = users;
            Dock = DockStyle.Fill;
            _details.InitializeController(UIContextFactory.ForController(users.Context, typeof(UACUserDetailsController)), users.EntInfo);
            var details = new UserDetailsPanel(_details, alert, ShowUsers);
            _list.SelectedIndexChanged += (s, e) =>
            {
                var chosen = _list.SelectedItem as UIUACUser;
                // The user shown is chosen again as the list is made anew, or kept when leaving it is cancelled or its save refused.
                if (chosen?.UserName == users.SelectedUser?.UserName)
                {
                    return;
                }
                var newLeft = users.SelectedUserIsNew && details.IsChanged;
                if (!ScreenPanels.Leaves(details, alert, "User Access"))
                {
                    _list.SelectedItem = _list.Items.Cast<UIUACUser>().First(u => u.UserName == users.SelectedUser.UserName);
                    return;
                }
                users.SelectedUser = chosen;
                ScreenPanels.Perform(alert, "User Access", () => details.ShowUser(users.SelectedUser?.UserName));
                // A new user saved is listed by its name, and one dropped leaves the list.
                if (newLeft)
                {
                    ShowUsers(chosen?.UserName);
                }
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            ScreenPanels.AddButton(buttons, "New User", () =>
            {
                if (!users.NewUserExists)
                {
                    users.AddNewUser();
                }
                _list.SelectedItem = users.UserList.Last(u => u.UserName == UACUserSelectionController.NewUserPlaceholderName);
            });
            ScreenPanels.AddButton(buttons, "Delete User", () => ScreenPanels.Perform(alert, "User Access", () =>
            {
                if (users.SelectedUser != null && !users.SelectedUserIsNew && alert.Show(MessageBoxAlertType.Question, "Delete this user?", "User Access", MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                {
                    users.DeleteExistingUser();
                    details.DropChanges();
                }
                ShowUsers(null);
            }));
            ScreenPanels.AddButton(buttons, "Manage Roles", () => users.Context.Presenter.ShowUIView(UIViewType.ManageRoles, EntityInfo.Empty));
            Controls.Add(details);
            Controls.Add(_list);
            Controls.Add(buttons);
            ShowUsers(null);
            Disposed += (s, e) => _details.Dispose();
        }

        /// <summary>Lists the users anew, the one of that name (or the first) chosen.</summary>
        private void ShowUsers(string userName)
        {
            _users.ResetUserList();
            _list.DataSource = _users.UserList;
            _list.SelectedItem = _users.UserList.FirstOrDefault(u => u.UserName == userName) ?? _users.UserList.FirstOrDefault();
        }
    }
}
