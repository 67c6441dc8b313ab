/*
 * Sign-in panel, meant to sit in a GenericView dialog. It offers the controller's user names,
 * calls the controller's Login with the name and password, and on success sets the dialog's Result
 * and closes the dialog with OK. Any other result stays on screen as a message. Change Password
 * opens its own dialog for the typed user ID.
 */
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Controllers.Users;
using VALNEVIK.Huxley.UI.Model.Facades.Users;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The sign-in screen: the user's name and password; Sign In answers the dialog with the
    /// result once the controller signed the user in, and shows why it was refused otherwise.
    /// </summary>
    public class LoginPanel : Panel
    {
        public LoginPanel(UserLoginController controller)
        {
            Dock = DockStyle.Fill;
            var userName = new ComboBox { Width = 250 };
            // The combo box keeps its default editable style, so a name can also be typed in full.
            userName.Items.AddRange(controller.DataList.Select(u => (object)u.UserName).ToArray());
            // The first listed user is preselected. With no users, the box starts empty.
            userName.Text = userName.Items.Count == 0 ? string.Empty : (string)userName.Items[0];
            var password = new TextBox { Width = 250, UseSystemPasswordChar = true };
            var message = new Label { AutoSize = true, ForeColor = System.Drawing.Color.DarkRed };
            var signIn = new Button { Text = "Sign In", AutoSize = true };
            signIn.Click += (s, e) =>
            {
                // Passes null as Login's third argument.
                var result = controller.Login(userName.Text, password.Text, null);
                // Setting DialogResult closes the hosting dialog when it is shown modally. If the
                // panel is not inside a GenericView, nothing is closed.
                if (result == LoginResult.LoginSuccessful && FindForm() is GenericView view)
                {
                    view.Result = result;
                    view.DialogResult = DialogResult.OK;
                }
                // Only an incorrect name or password gets worded text. Any other result shows its
                // enum name.
                message.Text = result == LoginResult.UserOrPasswordIncorrect ? "The user name or password is incorrect." : result.ToString();
                // The password is cleared after every attempt, whether it succeeded or not.
                password.Clear();
            };
            // A button's DialogResult is passed to the form on click, so Cancel closes the dialog
            // without code.
            var cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
            // The user ID's password is changed in the file being signed in to, then signed in with.
            var changePassword = new Button { Text = "Change Password", AutoSize = true };
            // Passes the typed user name and the controller's company file info, with edit mode
            // None.
            changePassword.Click += (s, e) => controller.Context.Presenter.ShowUIViewDialog(UI.API.Base.UIViewType.ChangePassword, new UI.API.Base.EntityInfo(null, null, UI.API.Base.EditMode.None, controller.CompanyFileInfo, userName.Text));
            // Controls fill the two columns in the order they are added, so each label lands
            // beside its field.
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            fields.Controls.Add(new Label { Text = "Company file", AutoSize = true });
            fields.Controls.Add(new Label { Text = controller.CompanyFileDisplayName, AutoSize = true });
            fields.Controls.Add(new Label { Text = "User ID", AutoSize = true });
            fields.Controls.Add(userName);
            fields.Controls.Add(new Label { Text = "Password", AutoSize = true });
            fields.Controls.Add(password);
            fields.Controls.Add(signIn);
            fields.Controls.Add(cancel);
            fields.Controls.Add(changePassword);
            fields.Controls.Add(message);
            Controls.Add(fields);
        }
    }
}
