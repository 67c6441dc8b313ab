using System.Windows.Forms;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.BusinessLayer.Framework.Utilities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Controllers.Users;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// Change password: opened from the sign-in on a company file (its path and the user ID given)
    /// it changes that user's password in the file; opened otherwise, the signed-in user's. The
    /// controller refuses a wrong current password or a confirmation that does not match.
    /// </summary>
    public class ChangePasswordPanel : Panel
    {
        public ChangePasswordPanel(ChangePasswordController controller)
        {
            Dock = DockStyle.Fill;
            var path = controller.EntInfo?.GetParameter<string>(0);
            var userName = new TextBox { Width = 250, Name = "UserId", Text = controller.EntInfo?.GetParameter<string>(1) ?? controller.Context.CurrentUser?.UserName, Enabled = path != null };
            var current = new TextBox { Width = 250, Name = "CurrentPassword", UseSystemPasswordChar = true };
            var password = new TextBox { Width = 250, Name = "NewPassword", UseSystemPasswordChar = true };
            var confirm = new TextBox { Width = 250, Name = "ConfirmPassword", UseSystemPasswordChar = true };
            var fields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            foreach (var field in new[] { ("User ID", userName), ("Current password", current), ("New password", password), ("Confirm new password", confirm) })
            {
                fields.Controls.Add(new Label { Text = field.Item1, AutoSize = true });
                fields.Controls.Add(field.Item2);
            }
            ScreenPanels.AddButton(fields, "Change Password", () =>
            {
                var changed = path != null
                    ? controller.ChangePassword(FileSignedInTo(controller, path), userName.Text, current.Text, password.Text, confirm.Text)
                    : controller.ChangeCurrentUserPassword(current.Text, password.Text, confirm.Text);
                if (changed)
                {
                    ScreenPanels.Answer(this, true);
                }
            });
            Controls.Add(fields);
        }

        /// <summary>The file at that path: the one open for the sign-in where it is that one, so the sign-in reads the password changed; else the file on disk.</summary>
        private static IHuxleyConnectionInformation FileSignedInTo(ChangePasswordController controller, string path)
        {
            return controller.Context.Presenter.ActiveCompanyFile is CompanyFileDatabase open && open.FilePath == path ? new OpenFile(open) : DatabaseInformationHelper.GetDatabaseInformation(path);
        }

        private sealed class OpenFile : IHuxleyConnectionInformation
        {
            private readonly CompanyFileDatabase _file;

            public OpenFile(CompanyFileDatabase file)
            {
                _file = file;
            }

            public string FilePath => _file.FilePath;

            public ICompanyFile CreateConnection() => _file;
        }
    }
}
