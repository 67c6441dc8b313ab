/*
 * Exercises payroll setup, password change, the lock screen and online sign-in against a real
 * company file, each test holding an OpenCompanyFile in a using block so it is disposed at the
 * end. Most tests change state through a controller, call Reopen, and then check the saved result
 * through services, database tables or a fresh login rather than through the controller still in
 * memory. RecordingAlert replaces the presenter's message box so a test can assert the exact text
 * a controller showed. Token gives the OAuth code an access token whose expiry the test controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AR.Common.oAuth;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Server;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Controllers.LockScreen;
using VALNEVIK.Huxley.UI.Controllers.Setup;
using VALNEVIK.Huxley.UI.Controllers.Users;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using Xunit;

namespace Huxley.Tests
{
    public class SetupUsersImportTests
    {
        /// <summary>
        /// Every overload of the alert interface goes to Record, so whichever overload a controller
        /// calls, its message lands in Messages in call order. Tests read Messages.Last() for the
        /// latest one, and the other test classes below reuse this type.
        /// </summary>
        internal sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();

            public DialogResult Show(MessageBoxAlertType type, string message, string title = null, MessageBoxAlertButtons buttons = MessageBoxAlertButtons.OK,
                string button1Text = null, string button2Text = null, string button3Text = null, string linkText = null, int linkX = 0, int linkY = 0, Action linkAction = null) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string button1Text, string button2Text, string button3Text, string linkText, int linkX, int linkY, string linkUrl) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, string title, MessageBoxAlertButtons buttons,
                string helpTopic, string okText, string cancelText, IWin32Window owner, object options = null) => Record(message);

            public DialogResult ShowErrorMessage(string message) => Record(message);

            public DialogResult Show(MessageBoxAlertType type, string message, MessageBoxAlertButtons buttons) => Record(message);

            public DialogResult Show(string caption, string message, MessageBoxAlertButtons buttons, MessageBoxAlertType type) => Record(message);

            /// <summary>
            /// Always answers OK and never shows a window. A caller that checks for Yes, No or
            /// Cancel therefore sees none of them.
            /// </summary>
            private DialogResult Record(string message)
            {
                Messages.Add(message);
                return DialogResult.OK;
            }
        }

        [Fact]
        public void General_payroll_information_is_first_saved_with_the_base_payroll_categories_and_shown_when_reopened()
        {
            using (var file = new OpenCompanyFile())
            {
                // Both tests that open a payroll info screen call this initialisation first, with
                // the presenter and a context from the same file.
                VALNEVIK.Huxley.UI.Controllers.Helpers.FlareHelper.InitializeFlareUtility(file.Presenter, file.Context(), null);
                var info = file.Open<PayrollGeneralInfoController>(UIViewType.NewGeneralPayrollInfo, new EntityInfo(EditMode.Edit));
                // A new file has no payroll setting yet, so this first save is the one that
                // creates it. The asserts after the reopen check that this save also created the
                // Base Hourly wages category, the PAYG Withholding tax category and the default
                // hourly category Id.
                Assert.False(info.HasPayrollSetting());
                info.DataRecord.CurrentYear = 2027;
                info.SaveChanges(new[] { info.DataRecord });

                // Reopening makes every later read come from the saved file, not from the
                // controller that made the change.
                file.Reopen();

                var reopened = file.Open<PayrollGeneralInfoController>(UIViewType.GeneralPayrollInfo, new EntityInfo(EditMode.Edit));
                Assert.True(reopened.HasPayrollSetting());
                Assert.Equal(2027, reopened.DataRecord.CurrentYear);
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                var hourly = database.Table<WagesPayrollCategory>().Single(c => c.Name == "Base Hourly");
                // The settings' default hourly category must be the Id of the Base Hourly row
                // found by name above.
                Assert.Equal(hourly.Id, file.Context().CreateService<IIntPayrollSettingsService>().GetPayrollSettings().DefaultHourlyWagesPayrollCategoryId);
                Assert.Single(database.Table<TaxPayrollCategory>(), c => c.Name == "PAYG Withholding");

                // The first save leaves linked accounts unset; the second save below runs on a
                // file that already has a payroll setting.
                Assert.False(reopened.IsLinkedAccountSetup());
                reopened.DataRecord.CurrentYear = 2028;
                reopened.SaveChanges(new[] { reopened.DataRecord });
                file.Reopen();
                Assert.Equal(2028, file.Context().CreateService<IIntPayrollSettingsService>().GetPayrollSettings().CurrentYear);
                // Single fails if the second save added another Base Hourly row, so this proves
                // the base categories are not added again on later saves.
                Assert.Single(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<WagesPayrollCategory>(), c => c.Name == "Base Hourly");
            }
        }

        [Fact]
        public void A_password_is_changed_only_with_the_current_password_and_a_matching_confirmation()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Context().CreateService<IUserService>().CreateNewUser("Clerk", "old", null, null, false, true, false, new List<int>());
                var alert = new RecordingAlert();
                // The constructor is non-public, so reflection builds the controller with the
                // recording alert and the shared authentication cache. The controller is then
                // initialised with a Login context.
                var controller = (ChangePasswordController)Activator.CreateInstance(typeof(ChangePasswordController), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] { alert, VALNEVIK.Huxley.ServiceModel.TokenCache.AuthenticationCache.Instance }, null);
                controller.InitializeController(file.Presenter.GetNewContext(UIViewType.Login), EntityInfo.Empty);
                // IsValidUser and ChangePassword work on connection details read from the file
                // path, not on the open context.
                var connection = VALNEVIK.Huxley.BusinessLayer.Framework.Utilities.DatabaseInformationHelper.GetDatabaseInformation(file.Path);

                Assert.True(controller.IsValidUser(connection, "Clerk"));
                Assert.False(controller.IsValidUser(connection, "Nobody"));
                // The current password is right here but the confirmation differs, so the mismatch
                // message is shown and the call returns false.
                Assert.False(controller.ChangePassword(connection, "Clerk", "old", "new", "other"));
                Assert.Equal(Languages.UserLogin_PasswordConfirmPasswordMismatch, alert.Messages.Last());
                // A wrong current password with a matching confirmation is refused with the
                // invalid-credentials message.
                Assert.False(controller.ChangePassword(connection, "Clerk", "wrong", "new", "new"));
                Assert.Equal(Languages.UserLogin_UsernameOrPasswordInvalid, alert.Messages.Last());
                Assert.True(controller.ChangePassword(connection, "Clerk", "old", "new", "new"));
                Assert.Equal(Languages.UserLogin_PasswordChangeSuccess, alert.Messages.Last());

                // Signing in after the reopen proves the change was stored: the old password now
                // fails and the new one succeeds.
                file.Reopen();
                var login = file.Open<UserLoginController>(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
                Assert.Equal(LoginResult.UserOrPasswordIncorrect, login.Login("Clerk", "old", null));
                Assert.Equal(LoginResult.LoginSuccessful, login.Login("Clerk", "new", null));
            }
        }

        [Fact]
        public void The_lock_screen_hides_report_windows_keeps_them_hidden_when_signing_in_again_fails_and_closes_them_on_exit()
        {
            using (var file = new OpenCompanyFile())
            {
                // The lock screen gets this report wrapper, an authenticator and a tracker through
                // EntityInfo. The report run through the same wrapper below is the window it hides
                // and closes.
                var reports = new ReportFactoryWrapper();
                var tracker = new TelemetryTracker("1.0", true);
                var lockScreen = file.Open<LockScreenController>(UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN,
                    new EntityInfo(null, null, new IdamAuthenticator(VALNEVIK.Huxley.Utilities.IdamClient.Instance, file.Context()), reports, tracker));
                reports.RunReport(VALNEVIK.Huxley.API.Enums.ReportTypes.InventoryDetail, null);
                // Single also asserts that running one report opened exactly one window.
                var window = ReportWindowFactory.OpenWindows.Single();

                lockScreen.LockSession();
                Assert.False(window.Visible);
                // Queues an empty sign-in answer, so ReAuthenticate fails. The report window must
                // stay hidden and the button text must go back to the sign-in prompt.
                OnlineSignInAndFilesTests.AnswerSignIn("");
                Assert.False(lockScreen.ReAuthenticate());
                Assert.False(window.Visible);
                Assert.Equal(Languages.LockScreen_SignIn, lockScreen.SignInText);

                // Opens another screen so the exit check has a second form to close. After CanExit
                // returns true, both the report window and this payroll form are gone.
                VALNEVIK.Huxley.UI.Controllers.Helpers.FlareHelper.InitializeFlareUtility(file.Presenter, file.Context(), null);
                file.Open<PayrollGeneralInfoController>(UIViewType.GeneralPayrollInfo);
                Assert.True(lockScreen.CanExit((Form)file.Presenter.GetOpenFormOfType(UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN)));
                Assert.Empty(ReportWindowFactory.OpenWindows);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.GeneralPayrollInfo));
            }
        }

        [Fact]
        public void Online_sign_in_gives_a_token_the_online_services_accept_and_a_token_still_valid_is_used()
        {
            using (var file = new OpenCompanyFile())
            {
                var login = file.Open<OAuthLoginController>(UIViewType.OAuthAuthenticationViewDialog, new EntityInfo(null, null, OAuthSettings.BankFeed));
                login.DataRecord.UserName = "owner@example.com";
                // OK stays disabled while only the user name is filled in.
                Assert.False(login.AllowedToClickOk());
                login.DataRecord.Password = "secret";
                // The error callback rethrows, so any error raised during sign-in fails the test
                // instead of being shown.
                Assert.True(login.ProcessCredentials(e => throw e));
                // The session token from the sign-in must resolve back to the user name that was
                // entered.
                Assert.Equal("owner@example.com", VALNEVIK.Huxley.Utilities.Online.OnlineServerFolder.UserOf(((AuthenticationResult)login.FormReturnValue).Token.SessionToken));

                var context = file.Context();
                // This token expires an hour from now, so HasExpired is false. Assert.Same then
                // proves the launcher returns the stored result itself and does not sign in again.
                var token = new AuthenticationResult(new Token { SessionToken = "session", ExpiryUtc = DateTime.UtcNow.AddHours(1) });
                context.SetOAuthResult(OAuthResource.BankFeed, token);
                Assert.Same(token, new AuthenticationLauncher(context, file.Presenter, OAuthSettings.BankFeed).Authenticate());
                // Signs out online at the end so this sign-in does not remain for the tests that
                // run after it.
                OnlineSignInAndFilesTests.SignOut();
            }
        }

        /// <summary>
        /// HasExpired uses &lt;=, so a token whose expiry equals the current time already counts as
        /// expired.
        /// </summary>
        private sealed class Token : IAccessToken
        {
            public string SessionToken { get; set; }
            public string RefreshToken { get; set; }
            public DateTime ExpiryUtc { get; set; }
            public bool HasExpired => ExpiryUtc <= DateTime.UtcNow;
        }
    }
}
