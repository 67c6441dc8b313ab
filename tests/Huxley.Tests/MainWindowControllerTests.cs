using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Category;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Upload;
using VALNEVIK.Huxley.UI.Controllers.Users;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    public class MainWindowControllerTests
    {
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();
            public DialogResult Answer { get; set; } = DialogResult.Cancel;

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return Answer;
            }
        }

        private static void SignIn(OpenCompanyFile file, string userName, string password)
        {
            var login = file.Open<UserLoginController>(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
            Assert.Equal(LoginResult.LoginSuccessful, login.Login(userName, password, null));
        }

        [Fact]
        public void Closing_the_company_file_through_the_main_window_closes_its_screens_and_report_windows_and_signs_the_user_out()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new RecordingAlert();
                SignIn(file, "Administrator", "");
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.True(database.IsUserInRole(SystemRoleId.Administrator));
                file.Open<CategoryListController>(UIViewType.CategoryList);
                new ReportFactoryWrapper().RunReport(ReportTypes.InventoryDetail, null);

                Assert.True(file.Window.CloseCompanyFile());

                Assert.Null(file.Presenter.ActiveCompanyFile);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.CategoryList));
                Assert.Empty(ReportWindowFactory.OpenWindows);
                Assert.Null(database.CurrentUser);
                Assert.True(file.Window.CloseCompanyFile());
            }
        }

        [Fact]
        public void Only_a_company_file_that_exists_and_is_one_by_its_name_is_opened()
        {
            using (var file = new OpenCompanyFile())
            {
                var alerts = new RecordingAlert();
                file.Presenter.MessageBoxAlert = alerts;
                var controller = file.Window.Controller;

                var missing = Assert.Throws<HuxleyApplicationException>(() => controller.CheckCanOpenCompanyFile(Path.Combine(file.Folder, "Missing.myox"), out _));
                Assert.Equal(ExceptionCodes.FileNotFound, missing.ExceptionCode);
                var notCompanyFile = Assert.Throws<HuxleyApplicationException>(() => controller.CheckCanOpenCompanyFile(file.Path, out _));
                Assert.Equal(ExceptionCodes.InvalidCompanyFileExtension, notCompanyFile.ExceptionCode);
                var companyFile = Path.Combine(file.Folder, "Books.myox");
                File.Copy(file.Path, companyFile);
                Assert.True(controller.CheckCanOpenCompanyFile(companyFile, out var toOpen));
                Assert.Equal(Path.GetFullPath(companyFile), toOpen);

                file.Window.Open(file.Path);
                Assert.Equal("The file chosen is not a company file.", alerts.Messages.Single());
                Assert.Null(file.Presenter.ActiveCompanyFile);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.CommandCentre));
            }
        }

        [Fact]
        public void An_administrator_who_signs_in_is_reminded_to_give_roles_while_an_active_user_has_none()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new RecordingAlert();
                var users = file.Context().CreateService<IUserService>();
                users.CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int>());
                users.CreateNewUser("Gone", "secret", null, null, false, false, false, new List<int>());
                SignIn(file, "Administrator", "");

                file.Window.Controller.ShowRemindAssignUserRoles();
                Assert.NotNull(file.Presenter.GetOpenFormOfType(UIViewType.UserAccess));

                file.Presenter.CloseAllFormsExcept();
                var clerk = users.GetUser("Clerk");
                clerk.RoleIds.Add(file.Context().CreateService<IRoleService>().GetAllItems().First().Id);
                users.UpdateUser(clerk, true);
                file.Window.Controller.ResetPostLoginProcessing();
                file.Window.Controller.ShowRemindAssignUserRoles();
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.UserAccess));
            }
        }

        [Fact]
        public void The_file_registration_with_the_super_payment_service_stays_as_kept_while_the_service_cannot_be_reached()
        {
            using (var file = new OpenCompanyFile())
            {
                Assert.Equal(LiveSuperServiceRegisterStatus.NotRegistered, new LaunchMSuperUtility(file.Context()).GetSuperRegistrationStatus());
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                database.Single<CompanySettings>().SuperStatus = LiveSuperServiceRegisterStatus.Registered;
                database.Save();
                file.Reopen();
                Assert.Equal(LiveSuperServiceRegisterStatus.Registered, new LaunchMSuperUtility(file.Context()).GetSuperRegistrationStatus());
            }
        }

        [Fact]
        public void A_company_file_that_is_not_open_is_read_for_uploading_and_released_without_closing_the_open_one()
        {
            using (var file = new OpenCompanyFile())
            {
                var otherPath = Path.Combine(file.Folder, "Other.myox");
                var other = CompanyFileDatabase.Create(otherPath);
                other.Single<CompanySettings>().CompanyName = "Harbour Cafe";
                other.Save();
                var open = file.Presenter.ActiveCompanyFile;

                var offline = UploadOfflineFileUtilities.GetOfflineCompanyFile(otherPath, file.Presenter);
                Assert.Equal("Harbour Cafe", offline.Company.CompanyName);
                Assert.Null(UploadOfflineFileUtilities.GetOfflineCompanyFile(Path.Combine(file.Folder, "Missing.myox"), file.Presenter));

                UploadOfflineFileUtilities.ReleaseOfflineCompanyFile(offline, file.Presenter);
                Assert.Same(open, file.Presenter.ActiveCompanyFile);
            }
        }
    }
}
