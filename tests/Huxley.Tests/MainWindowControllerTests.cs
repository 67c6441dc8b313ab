/*
 * Drives the main window's company-file lifecycle against a temporary company file: signing in,
 * closing the file or being forced out, checking a path before it is opened, the reminder to give
 * users roles, the stored super registration status, reading a second file for upload, and
 * checking a sync copy in or undoing its check-out. Each test creates an OpenCompanyFile in a
 * using block so it is disposed afterwards. Most tests also swap in RecordingAlert, so dialogs
 * become strings the test can compare instead of windows that block the run. Tests that need a
 * current user sign in through the login controller first. The sync tests add a CheckedOutCopy,
 * which registers a copy as checked out and undoes that registration when disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Controllers.Category;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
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
        /// <summary>
        /// Captures every message the code under test would show, in order, and answers each one
        /// with Answer, so tests can assert on exact wording without a dialog waiting for input.
        /// </summary>
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();
            /// <summary>
            /// Cancel by default, so any confirmation shown during a test is declined unless the
            /// test sets another answer first.
            /// </summary>
            public DialogResult Answer { get; set; } = DialogResult.Cancel;

            /// <summary>
            /// Every overload ends in Record, so Messages gets one entry per call whichever
            /// overload is used; the title, button and link arguments are dropped.
            /// </summary>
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

        /// <summary>
        /// Opens the login view for the file's own path with the entity name "Company", and fails
        /// the test unless the credentials log in. The user stays signed in for the steps that
        /// follow; the tests below sign in as Administrator with an empty password.
        /// </summary>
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
                // The cast keeps a direct handle on the database, so its CurrentUser can still be
                // checked after the presenter has let go of it.
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                Assert.True(database.IsUserInRole(SystemRoleId.Administrator));
                file.Open<CategoryListController>(UIViewType.CategoryList);
                // Opens a report window, so closing the file has one to shut; the assertions below
                // expect the list of open report windows to be empty afterwards.
                new ReportFactoryWrapper().RunReport(ReportTypes.InventoryDetail, null);

                // One close call is expected to clear everything: the active file, the category
                // list screen, the report windows and the signed-in user.
                Assert.True(file.Window.CloseCompanyFile());

                Assert.Null(file.Presenter.ActiveCompanyFile);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.CategoryList));
                Assert.Empty(ReportWindowFactory.OpenWindows);
                Assert.Null(database.CurrentUser);
                // A second close with no file open still returns true, so the test expects closing
                // to be repeatable.
                Assert.True(file.Window.CloseCompanyFile());
            }
        }

        [Fact]
        public void A_forced_logout_closes_the_file_through_the_main_window_controller_so_the_next_file_starts_afresh()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new RecordingAlert();
                SignIn(file, "Administrator", "");
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The loader is started before the logout, so the forced logout happens while a
                // load has already been begun on this file.
                file.Window.Controller.StartCompanyFileLoader();
                file.Open<CategoryListController>(UIViewType.CategoryList);

                // The forced logout is expected to go through the same close path as the main
                // window, clearing the active file, its open screens and the current user.
                file.Presenter.InvokeForceCompanyLogout();

                Assert.Null(file.Presenter.ActiveCompanyFile);
                Assert.Null(file.Presenter.GetOpenFormOfType(UIViewType.CategoryList));
                Assert.Null(database.CurrentUser);
                // The same path is opened again and set active directly, without signing in, to
                // act as the next file.
                file.Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open(file.Path));
                // The test expects the loader started for the new file to hand back a task that is
                // already complete, so nothing left from the logged-out file holds it up.
                Assert.True(file.Window.Controller.StartCompanyFileLoader().IsCompleted);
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

                // Missing.myox has the expected extension, so the FileNotFound code here comes
                // only from the path not existing.
                var missing = Assert.Throws<HuxleyApplicationException>(() => controller.CheckCanOpenCompanyFile(Path.Combine(file.Folder, "Missing.myox"), out _));
                Assert.Equal(ExceptionCodes.FileNotFound, missing.ExceptionCode);
                // The open file exists but is refused for its extension. The same bytes copied
                // under a .myox name pass below, which shows the check goes by the name and not by
                // the content.
                var notCompanyFile = Assert.Throws<HuxleyApplicationException>(() => controller.CheckCanOpenCompanyFile(file.Path, out _));
                Assert.Equal(ExceptionCodes.InvalidCompanyFileExtension, notCompanyFile.ExceptionCode);
                var companyFile = Path.Combine(file.Folder, "Books.myox");
                File.Copy(file.Path, companyFile);
                Assert.True(controller.CheckCanOpenCompanyFile(companyFile, out var toOpen));
                // The out value is compared with Path.GetFullPath, so the caller receives the
                // resolved absolute form of the chosen path.
                Assert.Equal(Path.GetFullPath(companyFile), toOpen);

                // Opening through the window does not throw. The refusal becomes exactly one
                // alert, and no file becomes active and no command centre opens.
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
                // Both users start with an empty role list and differ only in the sixth flag. Once
                // Clerk has a role below, the reminder no longer shows, so Gone, created with that
                // flag off, does not count towards it.
                users.CreateNewUser("Clerk", "secret", null, null, false, true, false, new List<int>());
                users.CreateNewUser("Gone", "secret", null, null, false, false, false, new List<int>());
                SignIn(file, "Administrator", "");

                // With an administrator signed in and a user without roles, the reminder opens the
                // user access screen.
                file.Window.Controller.ShowRemindAssignUserRoles();
                Assert.NotNull(file.Presenter.GetOpenFormOfType(UIViewType.UserAccess));

                // All forms are closed first, so the null check below can tell whether the second
                // reminder opened the screen again.
                file.Presenter.CloseAllFormsExcept();
                var clerk = users.GetUser("Clerk");
                // Clerk is given the first role the role service returns; the test only needs
                // Clerk to have some role.
                clerk.RoleIds.Add(file.Context().CreateService<IRoleService>().GetAllItems().First().Id);
                users.UpdateUser(clerk, true);
                // The post-login processing is reset before asking again, so the second reminder
                // is evaluated afresh within the same sign-in.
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
                // A new file reads as NotRegistered. Later the test expects the stored status to
                // come back unchanged while the online service cannot be reached.
                Assert.Equal(LiveSuperServiceRegisterStatus.NotRegistered, new LaunchMSuperUtility(file.Context()).GetSuperRegistrationStatus());
                var database = (CompanyFileDatabase)file.Presenter.ActiveCompanyFile;
                // The status is written straight into the saved settings, not through any
                // registration call.
                database.Single<CompanySettings>().SuperStatus = LiveSuperServiceRegisterStatus.Registered;
                database.Save();
                // Reopening makes the utility read the status from the file on disk rather than
                // from the in-memory settings.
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
                // A second company file sits beside the open one and has a company name the test
                // can read back.
                var other = CompanyFileDatabase.Create(otherPath);
                other.Single<CompanySettings>().CompanyName = "Harbour Cafe";
                other.Save();
                var open = file.Presenter.ActiveCompanyFile;

                // Reading the other file returns its company details without making it the active
                // file. A path that does not exist gives null instead of an exception.
                var offline = UploadOfflineFileUtilities.GetOfflineCompanyFile(otherPath, file.Presenter);
                Assert.Equal("Harbour Cafe", offline.Company.CompanyName);
                Assert.Null(UploadOfflineFileUtilities.GetOfflineCompanyFile(Path.Combine(file.Folder, "Missing.myox"), file.Presenter));

                UploadOfflineFileUtilities.ReleaseOfflineCompanyFile(offline, file.Presenter);
                // The presenter still holds the very same instance, so reading the file and
                // releasing it did not replace the open file.
                Assert.Same(open, file.Presenter.ActiveCompanyFile);
            }
        }
    

        /// <summary>A copy of an online file in the sync folder, checked out from it at revision 1, with a snapshot taken when it was checked out.</summary>
        private sealed class CheckedOutCopy : IDisposable
        {
            /// <summary>
            /// The file is saved with the given company name before the snapshot is taken, so
            /// undoing the check-out later restores that name. The link entry is added before the
            /// copy is marked checked out at revision 1.
            /// </summary>
            public CheckedOutCopy(string companyName)
            {
                // OnlineId already has a value here because property initialisers run before the
                // constructor body. Putting it in the file name lets Dispose find this copy's
                // recovered files by prefix.
                Path = Operations.EnsureSyncFolderPath("Copy-" + OnlineId.ToString("N") + ".myox");
                var copy = CompanyFileDatabase.Create(Path);
                copy.Single<CompanySettings>().CompanyName = companyName;
                copy.Save();
                Operations.SnapshotSyncCompanyFile(Path);
                Links.AddSyncLinkEntry(OnlineId, Guid.NewGuid(), Path);
                Links.CheckOutOnlineFile(OnlineId, 1);
            }

            /// <summary>
            /// A fresh id for each copy, so two copies never share a link entry or a file name.
            /// </summary>
            public Guid OnlineId { get; } = Guid.NewGuid();
            public string Path { get; }
            public SyncFileOperations Operations { get; } = new SyncFileOperations();
            public SyncLinkCreationService Links { get; } = new SyncLinkCreationService();

            /// <summary>
            /// Undoes the constructor's steps: the link entry, then the snapshot, then the file. It
            /// then deletes any copies of this file that an undo moved into the Recovered folder,
            /// matched by the same prefix.
            /// </summary>
            public void Dispose()
            {
                Links.RemoveSyncLinkEntry(OnlineId, Path);
                Operations.RemoveSyncCompanyFileSnapshot(Path);
                Operations.TryRemoveSyncFile(Path);
                var recovered = System.IO.Path.Combine(Operations.SyncFolderAbsolutePath, "Recovered");
                // A missing Recovered folder means nothing was moved there; the empty array avoids
                // Directory.GetFiles throwing on a folder that does not exist.
                foreach (var discarded in Directory.Exists(recovered) ? Directory.GetFiles(recovered, "Copy-" + OnlineId.ToString("N") + "*") : new string[0])
                {
                    File.Delete(discarded);
                }
            }
        }

        [Fact]
        public void Checking_in_a_copy_while_the_online_service_cannot_be_reached_fails_and_leaves_it_checked_out_and_writable()
        {
            using (var file = new OpenCompanyFile())
            using (var copy = new CheckedOutCopy("Harbour Cafe"))
            {
                var alerts = new RecordingAlert();
                var context = file.Context();
                // These checks confirm the setup before the check-in: the copy counts as a sync
                // file and is checked out locally.
                Assert.True(new SyncStateHelper(context, copy.Operations).IsSyncFile(copy.Path));
                Assert.True(new CheckInOutHelper(file.Presenter.ActiveCompanyFile, file.Context(), copy.Operations).IsLocalFileCheckedOut(copy.Path));

                // The outer call returns a task whose result is the check-in task itself; .Result
                // unwraps it. TaskScheduler.Default runs the continuations on the thread pool,
                // because a test has no UI thread.
                var checkIn = CheckInCompanyFileHelper.CheckInCompanyFile(file.Presenter, context, DiscardLocalChangesHelper.Create, CheckInCompanyFileCoordinator.Create,
                    alerts, new UIApplication(), TaskScheduler.Default, copy.Operations, copy.OnlineId).Result;

                // Waiting on a cancelled task throws AggregateException. IsCanceled shows the
                // failed check-in ends as cancelled, not faulted.
                Assert.Throws<AggregateException>(() => checkIn.Wait());
                Assert.True(checkIn.IsCanceled);
                Assert.Equal("The online service could not be reached. Check your internet connection and try again.", alerts.Messages.Single());
                // After the failure the copy is still checked out locally and still writable.
                Assert.True(new SyncStateHelper(file.Context(), copy.Operations).IsCompanyFileCheckedOutLocally(copy.OnlineId));
                Assert.False(CompanyFileDatabase.Open(copy.Path).Licence.CheckedInOutReadOnly);

                // The copy is only marked read-only through this explicit call; the reopened file
                // then shows the flag set.
                new WritableCompanyFileHelper(file.Presenter, new UIApplication(), new OnlineCompanyFileHelper()).MakeSnapshotFileReadOnly(copy.Path);
                Assert.True(CompanyFileDatabase.Open(copy.Path).Licence.CheckedInOutReadOnly);
            }
        }

        [Fact]
        public void Undoing_a_check_out_changes_nothing_while_the_online_service_cannot_be_reached_and_undoing_it_here_restores_the_copy_as_checked_out()
        {
            using (var copy = new CheckedOutCopy("Before"))
            {
                // The copy is changed after the snapshot, so the snapshot holds "Before" and the
                // working file holds "After".
                var changed = CompanyFileDatabase.Open(copy.Path);
                changed.Single<CompanySettings>().CompanyName = "After";
                changed.Save();
                var alerts = new RecordingAlert();
                var undo = new UndoCheckoutCompanyFileCoordinator(alerts, new UIApplication(), copy.Links, copy.Operations);

                // The default call needs the online service, so it fails, shows one message and
                // leaves the copy checked out.
                Assert.False(undo.UndoCheckout(copy.OnlineId));
                Assert.Equal("The check out could not be undone.", alerts.Messages.Single());
                Assert.True(copy.Links.GetOnlineCompanyFileCheckOutStatus(copy.OnlineId));

                // Passing false undoes the check-out here even without the service. The link is no
                // longer checked out, the working file goes back to the snapshot ("Before"), and
                // the changed copy is moved to Recovered ("After"). The return value stays false
                // even though the message says the check-out was undone.
                Assert.False(undo.UndoCheckout(copy.OnlineId, false));
                Assert.StartsWith("The check out has been undone." + Environment.NewLine + Environment.NewLine + "The local copy was moved to the recovered files folder.", alerts.Messages.Last());
                Assert.False(copy.Links.GetOnlineCompanyFileCheckOutStatus(copy.OnlineId));
                Assert.Equal("Before", CompanyFileDatabase.Open(copy.Path).Single<CompanySettings>().CompanyName);
                var recovered = Directory.GetFiles(Path.Combine(copy.Operations.SyncFolderAbsolutePath, "Recovered"), "Copy-" + copy.OnlineId.ToString("N") + "*").Single();
                Assert.Equal("After", CompanyFileDatabase.Open(recovered).Single<CompanySettings>().CompanyName);
            }
        }
    }
}
