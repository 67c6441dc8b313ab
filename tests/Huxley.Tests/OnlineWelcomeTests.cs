/*
 * Checks that an online company file opened through the Library browser is recorded in the
 * recent-files list and opens again from the Welcome screen in a new main window. The first block
 * uploads the file, reopens, and answers the library, sign-in and activation views that the
 * Library menu command shows. NewStart then builds a fresh window with no active file, so the
 * Welcome screen lists recent files. A cancelled sign-in must leave nothing open and nothing
 * reported; a completed one must open the same file by id. The recent-files list on disk is saved
 * first and put back at the end, so other tests see it unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Online;
using Xunit;
using static Huxley.Tests.OnlineSignInAndFilesTests;

namespace Huxley.Tests
{
    /// <summary>An online file in the Welcome screen's list of recent files.</summary>
    [Collection("Company file")]
    public class OnlineWelcomeTests
    {
        /// <summary>
        /// Depth-first search of the control tree: each child is returned if it is a T, otherwise
        /// its own children are searched, and because Select is lazy FirstOrDefault stops at the
        /// first match; the result is null when no descendant is a T.
        /// </summary>
        private static T Find<T>(Control control) where T : Control => control.Controls.Cast<Control>().Select(c => c as T ?? Find<T>(c)).FirstOrDefault(c => c != null);

        [Fact]
        public void An_online_file_opened_from_the_library_opens_again_from_the_welcome_list_after_a_new_start()
        {
            // Null means no list existed, which tells the finally block to delete the file rather
            // than rewrite it.
            var kept = File.Exists(MRUManager.ListPath) ? File.ReadAllText(MRUManager.ListPath) : null;
            try
            {
                Guid id;
                using (var file = new OpenCompanyFile())
                {
                    // Replaces the message box so that alerts are recorded in a list, which the
                    // assertions below count, instead of waiting for a user.
                    file.Presenter.MessageBoxAlert = new SetupUsersImportTests.RecordingAlert();
                    file.Window.Show();
                    // The uploaded file's id is kept to prove later that the file reopened from
                    // each list is the same one.
                    id = Upload(file, "Nordlys").Id;
                    file.Reopen();
                    WhenShown(file, UIViewType.LibraryBrowser, view =>
                    {
                        // Switching to the online library refills the list, so the test waits for
                        // items before picking one by its text.
                        Find<ComboBox>(view).SelectedItem = SelectedLibrary.Online;
                        var list = Find<ListView>(view);
                        ViewJoinTests.WaitFor(() => list.Items.Count > 0);
                        list.Items.Cast<ListViewItem>().Single(i => i.Text == "Nordlys").Selected = true;
                        ViewJoinTests.Press(view, "Open");
                    });
                    WhenShown(file, UIViewType.Login, login => ViewJoinTests.Press(login, "Sign In"));
                    WhenShown(file, UIViewType.FileApplication_ActivationWizard, wizard => ViewJoinTests.Press(wizard, "Open Read-Only"));
                    // Counts the alerts shown so far, so that only those raised by the Library
                    // command are checked next.
                    var shown = ((SetupUsersImportTests.RecordingAlert)file.Presenter.MessageBoxAlert).Messages.Count;
                    // The three handlers above are set up before this command, so they answer the
                    // library, sign-in and activation views it brings up.
                    FileMenu(file, "&Library...");
                    Assert.Empty(((SetupUsersImportTests.RecordingAlert)file.Presenter.MessageBoxAlert).Messages.Skip(shown));
                    Assert.Equal(id, file.Presenter.ActiveCompanyFile.Id);
                }

                // A new start: the main window shows with no file open, so the Welcome screen lists the recent files.
                OpenCompanyFile NewStart(string signedInAs)
                {
                    var start = new OpenCompanyFile();
                    start.Presenter.MessageBoxAlert = new SetupUsersImportTests.RecordingAlert();
                    // Clearing the active file means showing the window brings up the Welcome
                    // screen instead of a file.
                    start.Presenter.SetActiveCompanyFile(null);
                    AnswerSignIn(signedInAs, folder: OnlineServerFolder.Path);
                    WhenShown(start, UIViewType.Welcome, welcome =>
                    {
                        var files = Find<ListBox>(welcome);
                        // First throws if the file is missing from the list, so this line also
                        // proves the earlier open recorded it.
                        files.SelectedItem = files.Items.Cast<CompanyFileInformation>().First(f => f.CompanyFileDisplayName == "Nordlys");
                        ViewJoinTests.Press(welcome, "Open");
                    });
                    return start;
                }

                // The online sign-in cancelled, the file is not opened, and nothing is reported.
                using (var cancelled = NewStart(null))
                {
                    // Showing the window runs the Welcome handler; with sign-in answered by null,
                    // no file may open and no alert may appear.
                    cancelled.Window.Show();
                    Assert.Null(cancelled.Presenter.ActiveCompanyFile);
                    Assert.Empty(((SetupUsersImportTests.RecordingAlert)cancelled.Presenter.MessageBoxAlert).Messages);
                }

                using (var start = NewStart("alex@example.com"))
                {
                    WhenShown(start, UIViewType.Login, login => ViewJoinTests.Press(login, "Sign In"));
                    // Kept read-only since, the file shows its licensing summary, which the user closes.
                    WhenShown(start, UIViewType.FileApplication_ReadOnlyLicensingSummary, summary => summary.Close());
                    start.Window.Show();
                    // The null-conditional makes the value null when no file is open, which fails
                    // the assertion with the given message.
                    Assert.True(start.Presenter.ActiveCompanyFile?.IsOnlineFile, "The file chosen on the Welcome screen did not open.");
                    Assert.Equal(id, start.Presenter.ActiveCompanyFile.Id);
                    // Signs out so the online session does not carry into later tests.
                    SignOut();
                }
            }
            finally
            {
                // Restores the list exactly as found: deleted if it was absent, rewritten with the
                // saved text otherwise.
                if (kept == null) File.Delete(MRUManager.ListPath); else File.WriteAllText(MRUManager.ListPath, kept);
            }
        }
    }
}
