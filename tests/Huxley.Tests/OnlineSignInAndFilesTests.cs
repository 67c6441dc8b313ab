/*
 * Drives online sign-in, uploading, the online library, online backup and restore, and checking
 * company files out and in, all through the program's own menus and dialogs. The helpers start
 * WinForms timers that poll every 20 ms for a visible form or view and then act on it. This is
 * needed because the program opens modal dialogs that block the test, so a helper must be armed
 * before the press or menu click that opens its dialog. AnswerSignIn ends any session and points
 * OnlineServerFolder at a folder where uploaded files, backups and check-outs are kept. The
 * helpers chain together: Upload puts the open file online and returns its id, OpenOnline makes
 * that online file active and signs in to it, and CheckOut downloads a local copy linked to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Collaboration.Services;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Company;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Online;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>The online sign-in's stand-in and the online company files kept in a folder of this machine, reached from the program's start.</summary>
    [Collection("Company file")]
    public class OnlineSignInAndFilesTests
    {
        /// <summary>The answerer of the sign-in dialogs started last; the test's file stops it as it closes, so it answers no later test's dialog.</summary>
        internal static Timer Answering;

        /// <summary>
        /// Ends any online session and answers the next online sign-in dialog as a user would: types the
        /// name given and presses Sign In (Cancel for no name). Answers the online folder, a fresh one for the test unless one is given.
        /// </summary>
        public static string AnswerSignIn(string name, int times = 1, string folder = null)
        {
            // Ending any earlier session first makes the program show its sign-in dialog instead
            // of reusing a session left open.
            SignOut();
            // A given folder is reused, which keeps files uploaded earlier visible; otherwise each
            // call starts an empty one.
            OnlineServerFolder.Path = folder ?? Path.Combine(Path.GetTempPath(), "huxley-online-" + Guid.NewGuid().ToString("N"));
            var timer = Answering = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // The dialog is found by its form name, and only while it is visible.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "OnlineSignIn" && f.Visible);
                if (form == null) return;
                // The count is lowered before the click, so with the default of 1 the timer stops
                // before its first click and answers exactly one dialog.
                if (--times == 0) timer.Stop();
                // An empty name still presses Sign In with nothing typed; a null name presses the
                // form's CancelButton instead.
                form.Controls["UserName"].Text = name;
                ((Button)(name == null ? form.CancelButton : form.AcceptButton)).PerformClick();
            };
            timer.Start();
            return OnlineServerFolder.Path;
        }

        /// <summary>Ends the online session, as signing out does.</summary>
        public static void SignOut()
        {
            // Both the sign-in client's session and the cloud context's sign-in are ended, since
            // the program keeps the two apart.
            IdamClient.Instance.EndSession();
            CloudContext.Current.CloudSignOut();
        }

        /// <summary>
        /// Walks the whole control tree depth-first, yielding each control before its children, so
        /// nested fields and lists are found.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>Once the dialog of that screen shows, acts on it as the user would (on its view).</summary>
        public static Timer WhenShown(OpenCompanyFile file, UIViewType viewType, Action<GenericView> act)
        {
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // Until the view exists and is visible, the tick returns and polls again.
                var view = ViewJoinTests.View(file, viewType);
                if (view == null || !view.Visible) return;
                // The timer stops before acting, so the nested message loops that a press can run
                // cannot raise this tick again and act twice.
                timer.Stop();
                act(view);
            };
            timer.Start();
            // Returned so the caller can stop a timer whose dialog never showed, leaving it unable
            // to act on a later test's screens.
            return timer;
        }

        /// <summary>Signs in online as the upload does first, then uploads the open file through the upload dialog (its serial number given in the company information first).</summary>
        internal static CloudFileDisplayInfo Upload(OpenCompanyFile file, string companyName = "Harbour Cafe", bool signIn = true)
        {
            var company = ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo);
            ((UICompany)company.DataRecord).CompanyName = companyName;
            ((UICompany)company.DataRecord).SerialNumber = "612345678901";
            ViewJoinTests.Press(company, "Record");
            // Reopening makes the upload read the recorded name and serial number from the saved
            // file.
            file.Reopen();
            if (signIn)
            {
                AnswerSignIn("alex@example.com");
                // LogIntoCloud must return true, with the sign-in answered by the timer above.
                Assert.True(file.Window.Controller.LogIntoCloud());
            }
            // Armed first because ShowUIViewDialog blocks until the upload dialog closes.
            WhenShown(file, UIViewType.UploadFileToCloud, view => ViewJoinTests.Press(view, "Start Company File Up Load"));
            // The dialog's result is the uploaded file's display info, whose Id later opens and
            // checks out that online file.
            return (CloudFileDisplayInfo)file.Presenter.ShowUIViewDialog(UIViewType.UploadFileToCloud, new EntityInfo(typeof(IUICompanyFile), null, file.Presenter.ActiveCompanyFile));
        }

        /// <summary>Opens the online file as the library's Open does, its user (Administrator) signed in to it on the sign-in screen.</summary>
        internal static void OpenOnline(OpenCompanyFile file, Guid id)
        {
            // Clears the active file before the online one is set.
            file.Presenter.SetActiveCompanyFile(null);
            // The "CLOUD:" prefix plus the id opens the online file rather than a path on this
            // machine.
            file.Presenter.SetActiveCompanyFile(CompanyFileDatabase.Open("CLOUD:" + id));
            // The sign-in result string must equal the LoginSuccessful enum's name.
            Assert.Equal(LoginResult.LoginSuccessful.ToString(), StartUsersJobsTests.SignIn(file, "Administrator", ""));
        }

        /// <summary>Opens the online file and checks it out by File > Check Out (Start in the download dialog), no copy of its name left from before; answers the copy's path.</summary>
        internal static string CheckOut(OpenCompanyFile file, Guid id)
        {
            OpenOnline(file, id);
            // The copy's expected path is the sync folder plus the company name with ".myox".
            // Deleting any copy there and removing its link means the check-out neither asks for
            // another name nor finds an old copy.
            var earlier = new global::Huxley.Sync.Client.SyncFileOperations().EnsureSyncFolderPath(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Company.CompanyName + ".myox");
            File.Delete(earlier);
            new global::Huxley.Sync.Client.SyncLinkCreationService().RemoveSyncLinkEntry(Guid.Empty, earlier);
            WhenShown(file, UIViewType.DownloadCompanyFile, view => ViewJoinTests.Press(view, "Start Company File Download"));
            FileMenu(file, "Check &Out Company File...");
            // The local path comes from the sync link that the check-out recorded.
            return new global::Huxley.Sync.Client.SyncLinkCreationService().GetLocalFilePathForOnlineFile(id);
        }

        /// <summary>The files File > Library lists in its online library.</summary>
        private static string[] OnlineLibrary(OpenCompanyFile file)
        {
            // Filled in by the callback; FileMenu at the end shows the library modally and returns
            // once the callback closes it, so the names are set by then.
            var names = new string[0];
            WhenShown(file, UIViewType.LibraryBrowser, view =>
            {
                Descendants(view).OfType<ComboBox>().Single().SelectedItem = SelectedLibrary.Online;
                var list = Descendants(view).OfType<ListView>().Single();
                ViewJoinTests.WaitFor(() => list.Items.Count > 0);
                // Each entry is the item's text and its second column joined by "/".
                names = list.Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[1].Text).ToArray();
                view.Close();
            });
            FileMenu(file, "&Library...");
            return names;
        }

        [Fact]
        public void A_file_uploaded_through_the_upload_dialog_is_listed_in_the_online_library()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                // The uploaded file's display name is "Company", not the company name recorded
                // before the upload.
                Assert.Equal("Company", online.DisplayName);
                Assert.Equal(new[] { "Harbour Cafe/Harbour Cafe" }, OnlineLibrary(file));
                // The online folder keeps the upload as data.zip under CompanyFiles and the id in
                // "N" format.
                Assert.True(File.Exists(Path.Combine(OnlineServerFolder.Path, "CompanyFiles", online.Id.ToString("N"), "data.zip")));
                SignOut();
            }
        }

        [Fact]
        public void Upload_from_the_file_menu_signs_in_online_and_stops_at_the_message_for_a_serial_number_not_activated()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var offline = Path.Combine(file.Folder, "Offline.hux");
                // A new file is created and closed at once; only its path is handed to the upload.
                CompanyFileDatabase.Create(offline).Dispose();
                AnswerSignIn("alex@example.com");

                file.Window.UploadCompanyFile(offline);
                Assert.Equal("alex@example.com", IdamClient.Instance.GetTokenInfo().UserId);
                // The offline serial-number message, formatted with an empty string, is the only
                // message raised.
                Assert.Equal(new[] { string.Format(Languages.FileUpload_InvalidSerialNumber_SerialNumberNotAssociatedWithUser_Offline, "") }, alert.Messages);
                // The refused upload leaves the test's own file active.
                Assert.Equal(file.Path, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).FilePath);
                SignOut();
            }
        }

        [Fact]
        public void The_lock_screen_hides_the_other_windows_until_signing_in_again_with_a_name()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                var accounts = ScreenReachTests.FromScreensMenu(file, UIViewType.AccountList);
                var lockScreen = ScreenReachTests.FromScreensMenu(file, UIViewType.VALNEVIK_LICENSING_LOCK_SCREEN);
                // Opening the lock screen hides the other views and disables the main menu.
                Assert.False(accounts.Visible);
                Assert.False(file.Window.MainMenuStrip.Enabled);

                // An empty name presses Sign In with nothing typed; the accounts view stays hidden
                // afterwards.
                AnswerSignIn("");
                ViewJoinTests.Press(lockScreen, "Re Authenticate");
                Assert.False(accounts.Visible);
                AnswerSignIn("alex@example.com");
                ViewJoinTests.Press(lockScreen, "Re Authenticate");
                // A sign-in with a name shows the views again and re-enables the menu.
                Assert.True(accounts.Visible && file.Window.MainMenuStrip.Enabled);
                // The cloud context then holds the name that signed in.
                Assert.Equal("alex@example.com", file.Presenter.Application.CloudContext.LoggedInMyUsername);
                SignOut();
            }
        }
            [Fact]
        public void An_online_backup_of_an_online_file_is_kept_and_its_restore_refused_as_for_a_file_with_no_entitlement_and_restored_behind_that_check()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                OpenOnline(file, online.Id);
                var backup = ScreenReachTests.FromScreensMenu(file, UIViewType.OnlineBackup);
                Descendants(backup).OfType<TextBox>().Single(t => t.Name == "Backup name").Text = "MonthEnd";
                ViewJoinTests.Press(backup, "Back Up");
                Assert.Equal(Languages.Backup_Complete_Message, alert.Messages.Last());
                // The file is renamed after the backup, so the restored copy's name shows which
                // state came back.
                var company = ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo);
                ((UICompany)company.DataRecord).CompanyName = "Harbour Cafe Renamed";
                ViewJoinTests.Press(company, "Record");

                var restore = ScreenReachTests.FromScreensMenu(file, UIViewType.OnlineRestore);
                Descendants(restore).OfType<ListBox>().Single().SelectedIndex = 0;
                ViewJoinTests.Press(restore, "Restore");
                // Restore from the screen stops at the inactive-online-file message.
                Assert.Equal(Languages.Restore_InActiveOnlineFile_Content, alert.Messages.Last());

                // No file is entitled to online files, so the restore stops at that check; the test goes on behind it.
                ((VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore.OnlineRestoreController)restore.Controller).PerformOnlineRestore(online.Id.ToString(), 1);
                Assert.Equal(Languages.Restore_CloudCompanyFileRestoreSuccess_Text, alert.Messages.Last());
                var restored = new CloudFileClientService().ListCompanyFiles().Single();
                // The listing then holds exactly one file, and its Id differs from the uploaded
                // file's Id.
                Assert.NotEqual(online.Id, restored.Id);
                OpenOnline(file, restored.Id);
                // The restored file carries the name it had at backup time, before the rename.
                Assert.Equal("Harbour Cafe", ((UICompany)ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo).DataRecord).CompanyName);
                SignOut();
            }
        }

        [Fact]
        public void An_online_file_checked_out_is_downloaded_to_a_local_copy_that_opens_and_is_marked_checked_out()
        {
            using (var file = new OpenCompanyFile())
            {
                // Cancel is given only to the checkout-completed message; every other message gets
                // OK.
                var alert = new PayRunTests.AnsweringAlert(m => m == Languages.CSMDIParent_CheckoutCompleted ? DialogResult.Cancel : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                var copy = CheckOut(file, online.Id);

                Assert.Equal(Languages.CSMDIParent_CheckoutCompleted, alert.Messages.Last());
                // The online file's check-out details record the user who checked it out.
                Assert.Equal("alex@example.com", new CloudFileClientService().GetCheckOutDetails(online.Id).CheckedInOutUser);
                using (var local = CompanyFileDatabase.Open(copy))
                {
                    // The downloaded copy opens as an ordinary local file holding the uploaded
                    // company.
                    Assert.False(local.IsOnlineFile);
                    Assert.Equal("Harbour Cafe", local.Company.CompanyName);
                }
                SignOut();
            }
        }
        [Fact]
        public void Cancel_at_the_check_out_question_leaves_the_online_file_not_checked_out()
        {
            using (var file = new OpenCompanyFile())
            {
                // Cancel answers the check-out question as well as the completed message.
                var alert = new PayRunTests.AnsweringAlert(m => m == Languages.CheckoutCompanyFileCoordinator_CheckoutMsg || m == Languages.CSMDIParent_CheckoutCompleted ? DialogResult.Cancel : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                OpenOnline(file, online.Id);
                var earlier = new global::Huxley.Sync.Client.SyncFileOperations().EnsureSyncFolderPath(((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Company.CompanyName + ".myox");
                File.Delete(earlier);
                new global::Huxley.Sync.Client.SyncLinkCreationService().RemoveSyncLinkEntry(Guid.Empty, earlier);
                // Were the cancel ignored, the download would start as the user starts it.
                var download = WhenShown(file, UIViewType.DownloadCompanyFile, view => ViewJoinTests.Press(view, "Start Company File Download"));
                FileMenu(file, "Check &Out Company File...");
                download.Stop();

                Assert.Equal(Languages.CheckoutCompanyFileCoordinator_CheckoutMsg, alert.Messages.Last());
                // After the cancel the file is not checked out, and no local copy was written.
                Assert.False(new CloudFileClientService().GetCheckOutDetails(online.Id).IsCheckedOut);
                Assert.False(File.Exists(earlier));
                SignOut();
            }
        }
            [Fact]
        public void A_sale_recorded_in_the_copy_checked_out_is_online_once_checked_in_behind_the_subscription_check()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new PayRunTests.AnsweringAlert(m => m == Languages.CSMDIParent_CheckoutCompleted ? DialogResult.Cancel : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                // The checked-out copy becomes the active file, so the sale is recorded in the
                // copy.
                var copy = CompanyFileDatabase.Open(CheckOut(file, online.Id));
                file.Presenter.SetActiveCompanyFile(copy);
                copy.Table<SaleEvent>().Add(new SaleEvent { Id = 1, InvoiceNumber = "00000001", DateOccurred = DateTime.Today, TotalAmount = 110 });
                copy.Save();

                // The online file's subscription answers as for an unactivated serial number, so the check-in stops at its check.
                FileMenu(file, "Check &In Company File...");
                ViewJoinTests.WaitFor(() => alert.Messages.Last() == Languages.CheckInCompanyFile_AuthorizationFailed);
                ViewJoinTests.WaitFor(() => alert.Messages.Last() == Languages.CheckInCompanyFile_AuthorizationFailed);
                Assert.Equal(Languages.CheckInCompanyFile_AuthorizationFailed, alert.Messages.Last());
                // The refused check-in leaves the online file checked out.
                Assert.True(new CloudFileClientService().GetCheckOutDetails(online.Id).IsCheckedOut);

                WhenShown(file, UIViewType.CheckInCompanyFile, view => ViewJoinTests.Press(view, "Start Sync"));
                // The check-in dialog is opened directly on the online file's id; its result must
                // be OK.
                var synced = (VALNEVIK.Huxley.UI.Model.Facades.Sync.CheckInCompanyFileFormResults)file.Presenter.ShowUIViewDialog(UIViewType.CheckInCompanyFile, new EntityInfo(null, null, online.Id));
                Assert.Equal(DialogResult.OK, synced.Result);
                // After the sync the file is checked in, and opening it online shows the sale
                // recorded in the copy.
                Assert.False(new CloudFileClientService().GetCheckOutDetails(online.Id).IsCheckedOut);
                OpenOnline(file, online.Id);
                Assert.Equal("00000001", ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).Table<SaleEvent>().Single().InvoiceNumber);
                SignOut();
            }
        }

        [Fact]
        public void Two_online_files_checked_out_each_get_a_copy_named_after_their_company_and_both_open_and_a_name_taken_is_asked_again()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new PayRunTests.AnsweringAlert(m => m == Languages.CSMDIParent_CheckoutCompleted ? DialogResult.Cancel : DialogResult.OK);
                file.Window.Show();
                var cafe = Upload(file);
                // Reopened before the second upload, which passes signIn false; that keeps the
                // session and the online folder, so the first upload is still online.
                file.Reopen();
                var bakery = Upload(file, "Bayside Bakery", false);
                var copies = new[] { CheckOut(file, cafe.Id), CheckOut(file, bakery.Id) };

                // Each copy's file name follows its own company's name.
                Assert.Equal(new[] { "Harbour Cafe.myox", "Bayside Bakery.myox" }, copies.Select(Path.GetFileName));
                Assert.Equal(new[] { "Harbour Cafe", "Bayside Bakery" }, copies.Select(c => { using (var local = CompanyFileDatabase.Open(c)) return local.Company.CompanyName; }));

                // Another of a company whose copy is there is asked another name for its copy.
                file.Reopen();
                var again = Upload(file, "Harbour Cafe", false);
                OpenOnline(file, again.Id);
                // A Guid in the name keeps the proposed copy name unique in the sync folder.
                var other = "Harbour Cafe " + Guid.NewGuid().ToString("N");
                // The duplicate-name dialog is answered with that name and OK; the download dialog
                // is answered next.
                WhenShown(file, UIViewType.DuplicateFileName, view => { ((VALNEVIK.Huxley.UI.Controllers.Sync.DuplicateSyncFileController)view.Controller).Model.ProposedFileName = other; ViewJoinTests.Press(view, "OK"); });
                WhenShown(file, UIViewType.DownloadCompanyFile, view => ViewJoinTests.Press(view, "Start Company File Download"));
                FileMenu(file, "Check &Out Company File...");
                // The link records the copy under the name that was answered.
                Assert.Equal(other + ".myox", Path.GetFileName(new global::Huxley.Sync.Client.SyncLinkCreationService().GetLocalFilePathForOnlineFile(again.Id)));
                SignOut();
            }
        }

        [Fact]
        public void The_online_library_signs_in_online_from_the_program_start_and_opens_an_online_file_it_then_lists()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SetupUsersImportTests.RecordingAlert();
                file.Window.Show();
                var online = Upload(file, "Quayside Chandlery");
                // Reusing the same folder keeps the uploaded file online; the sign-out inside
                // AnswerSignIn means the library starts signed out.
                AnswerSignIn("alex@example.com", folder: OnlineServerFolder.Path);
                file.Reopen();
                var before = new string[0];
                WhenShown(file, UIViewType.LibraryBrowser, view =>
                {
                    Descendants(view).OfType<ComboBox>().Single().SelectedItem = SelectedLibrary.Online;
                    var list = Descendants(view).OfType<ListView>().Single();
                    // The list is captured before Sign In, to show that the online file appears
                    // only after signing in.
                    before = list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    ViewJoinTests.Press(view, "Sign In");
                    // Polls until signing in fills the list with the uploaded file.
                    ViewJoinTests.WaitFor(() => list.Items.Cast<ListViewItem>().Any(i => i.Text == "Quayside Chandlery"));
                    list.Items.Cast<ListViewItem>().Single(i => i.Text == "Quayside Chandlery").Selected = true;
                    ViewJoinTests.Press(view, "Open");
                });
                // These answer, in turn, the company file's login and the activation wizard, whose
                // Open Read-Only lets the file open.
                WhenShown(file, UIViewType.Login, login => ViewJoinTests.Press(login, "Sign In"));
                WhenShown(file, UIViewType.FileApplication_ActivationWizard, wizard => ViewJoinTests.Press(wizard, "Open Read-Only"));
                FileMenu(file, "&Library...");

                Assert.DoesNotContain("Quayside Chandlery", before);
                Assert.Equal("alex@example.com", file.Presenter.Application.CloudContext.LoggedInMyUsername);
                Assert.True(file.Presenter.ActiveCompanyFile.IsOnlineFile);
                // The active file is the online file, with the uploaded file's Id.
                Assert.Equal(online.Id, file.Presenter.ActiveCompanyFile.Id);
                Assert.Equal("Quayside Chandlery", ((UICompany)ScreenReachTests.FromScreensMenu(file, UIViewType.CompanyInfo).DataRecord).CompanyName);
                SignOut();
            }
        }

        [Fact]
        public void An_online_file_checked_out_again_syncs_its_one_copy_which_stays_linked_and_checked_out_with_its_changes()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new PayRunTests.AnsweringAlert(m => m == Languages.CSMDIParent_CheckoutCompleted ? DialogResult.Cancel : DialogResult.OK);
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                var online = Upload(file);
                var copy = CheckOut(file, online.Id);
                // The copies in the sync folder are listed first, to prove the second check-out
                // adds none.
                var copies = Directory.GetFiles(Path.GetDirectoryName(copy), "*.myox");
                using (var local = CompanyFileDatabase.Open(copy))
                {
                    // A change made only in the local copy, to show it survives the second
                    // check-out.
                    local.Company.CompanyName = "Harbour Cafe Pty";
                    local.Save();
                }
                OpenOnline(file, online.Id);
                // Neither another name for the copy nor a fresh download is asked for.
                var asked = new System.Collections.Generic.List<UIViewType>();
                // Each guard closes its view and records that it was asked; the list must stay
                // empty.
                var guards = new[] { UIViewType.DuplicateFileName, UIViewType.DownloadCompanyFile }.Select(t => WhenShown(file, t, view => { asked.Add(t); view.Close(); })).ToList();
                FileMenu(file, "Check &Out Company File...");
                // The guards are stopped so they cannot act on later screens.
                guards.ForEach(g => g.Stop());

                file.Reopen();
                var links = new global::Huxley.Sync.Client.SyncLinkCreationService();
                Assert.Empty(asked);
                Assert.Equal(Languages.CSMDIParent_CheckoutCompleted, alert.Messages.Last());
                // The link still points at the same copy, and that copy is still marked checked
                // out.
                Assert.Equal(copy, links.GetLocalFilePathForOnlineFile(online.Id));
                Assert.True(links.IsCompanyFileCheckedOut(copy));
                Assert.Equal(copies, Directory.GetFiles(Path.GetDirectoryName(copy), "*.myox"));
                using (var local = CompanyFileDatabase.Open(copy))
                {
                    // The copy's own change is kept: nothing newer was put online since it was checked out.
                    Assert.Equal("Harbour Cafe Pty", local.Company.CompanyName);
                }
                SignOut();
            }
        }

        [Fact]
        public void Check_in_with_an_ordinary_local_file_open_does_nothing_and_the_program_stays_open()
        {
            using (var file = new OpenCompanyFile())
            {
                file.Presenter.MessageBoxAlert = new SaleEntryTests.FailingAlert();
                file.Window.Show();
                FileMenu(file, "Check &In Company File...");
                Assert.True(file.Window.Visible);
                file.Reopen();
                // After reopening, the test's own local file is still the active one.
                Assert.Equal(file.Path, ((CompanyFileDatabase)file.Presenter.ActiveCompanyFile).FilePath);
            }
        }

        [Fact]
        public void A_password_change_for_a_user_name_the_file_does_not_have_is_refused_with_the_user_id_or_password_message()
        {
            using (var file = new OpenCompanyFile())
            {
                var alert = new SetupUsersImportTests.RecordingAlert();
                file.Presenter.MessageBoxAlert = alert;
                file.Window.Show();
                // Opens the login view for the test's file path with the company shown.
                file.Presenter.ShowUIView(UIViewType.Login, new EntityInfo(null, null, EditMode.None, file.Path, "Company"));
                var login = ViewJoinTests.View(file, UIViewType.Login);
                // Types a user name into the login's user combo.
                Descendants(login).OfType<ComboBox>().Single().Text = "Nobody";
                WhenShown(file, UIViewType.ChangePassword, dialog =>
                {
                    // Every text box whose name ends in "Password" gets the same new password.
                    Descendants(dialog).OfType<TextBox>().Where(t => t.Name.EndsWith("Password")).ToList().ForEach(t => t.Text = "new");
                    ViewJoinTests.Press(dialog, "Change Password");
                    dialog.Close();
                });
                ViewJoinTests.Press(login, "Change Password");
                Assert.Equal(Languages.UserLogin_UsernameOrPasswordInvalid, alert.Messages.Last());
                login.Close();

                file.Reopen();
                // After reopening, signing in with the new password is still refused, so no
                // password was stored for that name.
                Assert.Equal("The user name or password is incorrect.", StartUsersJobsTests.SignIn(file, "Nobody", "new"));
            }
        }

        internal static void FileMenu(OpenCompanyFile file, string item)
        {
            // Items are matched by their exact text, including the "&" mnemonic, and clicking one
            // runs the item's handler; a modal dialog it opens blocks this call until it closes.
            file.Window.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == "&File").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
        }
    }
}
