/*
 * Drives the desktop program end to end. A Program fixture shows the main window with a presenter
 * subclass that records each modal dialog request and answers it through a swappable delegate. A
 * RecordingAlert fixture keeps every alert's text instead of showing it. Tests open company files
 * through the window and then assert on which dialogs were asked for, which alerts appeared and
 * which screens are open. Background work reports back through a Windows Forms synchronization
 * context, so tests pump the message loop with Application.DoEvents until a condition holds or ten
 * seconds pass. Dispose closes the file and window and puts back the runner's own context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.App;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Category;
using VALNEVIK.Huxley.UI.Controllers.Library;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Utilities;
using Xunit;

namespace Huxley.Tests
{
    /// <summary>These tests show the main window, so they run alone: windows shown on two threads at once crash the Mono X11 driver.</summary>
    [CollectionDefinition(nameof(ApplicationTests), DisableParallelization = true)]
    public class ShownWindowsCollection
    {
    }

    /// <summary>
    /// Joining the collection defined above places this class in the non-parallel collection, so no
    /// other test in it shows a window at the same time.
    /// </summary>
    [Collection(nameof(ApplicationTests))]
    public class ApplicationTests
    {
        /// <summary>The main window with a presenter whose dialogs the test answers, and alerts it records.</summary>
        private sealed class Program : IDisposable
        {
            /// <summary>
            /// Captured by the field initializer, which runs before the constructor replaces the
            /// current context, so Dispose can restore whatever the test runner had on this thread.
            /// </summary>
            private readonly SynchronizationContext _testContext = SynchronizationContext.Current;

            /// <summary>Work the screens start in the background reports back through the window's message loop, as in the program.</summary>
            public Program()
            {
                // This must come first: the window and the presenter are both created afterwards,
                // on this thread, under this context.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                Window = new MainWindow();
                Presenter = new AnsweringPresenter(Window);
                Presenter.SetApplication(new UIApplication());
                // Alerts is already set by its property initializer, which runs before this
                // constructor body, so the recorder exists before the window is shown.
                Presenter.MessageBoxAlert = Alerts;
                Window.Presenter = Presenter;
                Window.Show();
                // Discards any dialog requests raised while the window was first shown, so each
                // test's checks on Dialogs see only what its own actions caused.
                Presenter.Dialogs.Clear();
            }

            public MainWindow Window { get; }
            public AnsweringPresenter Presenter { get; }
            public RecordingAlert Alerts { get; } = new RecordingAlert();

            /// <summary>The activation wizard, opened as the presenter opens it, left by its read-only choice.</summary>
            public object OpenReadOnly(UIViewType viewType, EntityInfo entityInfo)
            {
                Presenter.ShowUIView(viewType, entityInfo);
                // The cast fails if the opened view is not a GenericView, and Single below fails
                // unless exactly one button has the caption, so a renamed button breaks the test
                // here.
                var wizard = (GenericView)Presenter.GetOpenFormOfType(viewType);
                Buttons(wizard).Single(b => b.Text == "Open Read-Only").PerformClick();
                wizard.Close();
                // Result is read after Close. Because this method's signature matches Answer, the
                // value it returns becomes the wizard's answer to whoever asked for the dialog.
                return wizard.Result;
            }

            /// <summary>The activation wizard, opened as the presenter opens it: activating is tried, then the wizard closed.</summary>
            public object TryToActivate(UIViewType viewType, EntityInfo entityInfo)
            {
                Presenter.ShowUIView(viewType, entityInfo);
                var wizard = (GenericView)Presenter.GetOpenFormOfType(viewType);
                Buttons(wizard).Single(b => b.Text == "Activate Async").PerformClick();
                // Activation finishes in the background. The loop pumps messages until an alert
                // arrives or ten seconds pass, and it ends either way; a timeout shows up later as
                // a failed assertion on the alerts.
                var waited = Stopwatch.StartNew();
                while (Alerts.Messages.Count == 0 && waited.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Application.DoEvents();
                }
                wizard.Close();
                return wizard.Result;
            }

            internal static IEnumerable<Button> Buttons(Control control)
            {
                // Recurses into every nested container and yields buttons in control order. It
                // does not look inside a button itself.
                return control.Controls.Cast<Control>().SelectMany(c => c is Button b ? new[] { b } : Buttons(c));
            }

            public void Dispose()
            {
                // The order matters: confirmations are hidden and the file is closed while the
                // window still exists, and the synchronization context is restored only after the
                // window is disposed.
                Presenter.HideConfirmationMessageOnOpenWindows();
                Window.CloseCompanyFile();
                Window.Dispose();
                SynchronizationContext.SetSynchronizationContext(_testContext);
            }
        }

        /// <summary>
        /// Replaces the modal step: instead of blocking on a dialog, a request is recorded and
        /// answered by Answer. Sign-in is the only view that is actually opened and completed.
        /// </summary>
        private sealed class AnsweringPresenter : UIViewPresenter
        {
            public AnsweringPresenter(Form mainWindow) : base(mainWindow, UIContextFactory.Create)
            {
            }

            /// <summary>
            /// Lists every request except sign-in, in the order made. Tests use Single on this list
            /// to require exactly one request.
            /// </summary>
            public List<(UIViewType ViewType, EntityInfo EntityInfo)> Dialogs { get; } = new List<(UIViewType, EntityInfo)>();
            /// <summary>
            /// By default every dialog is answered with null.
            /// </summary>
            public Func<UIViewType, EntityInfo, object> Answer { get; set; } = (viewType, entityInfo) => null;

            public override object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod)
            {
                // Sign-in is kept out of Dialogs, so the tests' counts cover only the wizards and
                // summaries they check.
                if (viewType == UIViewType.Login)
                {
                    return SignIn(entityInfo);
                }
                Dialogs.Add((viewType, entityInfo));
                return Answer(viewType, entityInfo);
            }

            /// <summary>The sign-in screen, opened as the presenter opens it: the Administrator a new file starts with signs in with its blank password.</summary>
            private object SignIn(EntityInfo entityInfo)
            {
                // The view is opened modelessly so the button can be clicked, then closed to
                // produce the Result a modal dialog would have returned.
                ShowUIView(UIViewType.Login, entityInfo);
                var login = (GenericView)GetOpenFormOfType(UIViewType.Login);
                Program.Buttons(login).Single(b => b.Text == "Sign In").PerformClick();
                login.Close();
                return login.Result;
            }
        }

        /// <summary>
        /// Every message-box overload funnels into Record, which ignores title, buttons and links,
        /// keeps the message text and returns Answer. This lets a test script whether a prompt is
        /// confirmed, declined or cancelled.
        /// </summary>
        private sealed class RecordingAlert : IMessageBoxAlert
        {
            public List<string> Messages { get; } = new List<string>();
            public DialogResult Answer { get; set; } = DialogResult.OK;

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

        [Fact]
        public void A_company_file_made_by_the_new_company_file_assistant_is_listed_by_the_library_and_opens_at_the_Command_Centre()
        {
            // The assistant comes from its own UIApplication, separate from the one the Program
            // fixture makes later.
            var assistant = new UIApplication().CreateService<INewCompanyFileServiceHelper>();
            var settings = assistant.GetNewCompanyFileSettings();
            settings.CompanyName = "Harbour Cafe";
            // A fresh Guid per run keeps the new file from clashing with one left behind by an
            // earlier run.
            settings.DatabaseName = "Harbour Cafe " + Guid.NewGuid().ToString("N");
            settings.CurrentFinancialYear = 2027;
            settings.AccountsListType = 6;
            var path = assistant.CreateCompanyFile(settings);
            try
            {
                // A second create with the same settings throws IOException. path still names the
                // first file, which the finally block deletes.
                Assert.Throws<IOException>(() => assistant.CreateCompanyFile(settings));
                using (var program = new Program())
                {
                    program.Presenter.ShowUIView(UIViewType.LibraryBrowser, new EntityInfo(null, null, LibraryBrowserActionParameter.OpenFile));
                    var library = (LibraryBrowserController)((GenericView)program.Presenter.GetOpenFormOfType(UIViewType.LibraryBrowser)).Controller;
                    var waited = Stopwatch.StartNew();
                    // The library fills LibraryItems in the background and the list may still be
                    // null, so the `?.Any(...) != true` test treats null as not yet found.
                    while (library.Model.LibraryItems?.Any(i => i.Path == path) != true && waited.Elapsed < TimeSpan.FromSeconds(10))
                    {
                        Application.DoEvents();
                    }
                    Assert.Contains(library.Model.LibraryItems, i => i.Path == path);

                    // Opening the new file asks for the activation wizard, which OpenReadOnly
                    // answers with its read-only button.
                    program.Presenter.Answer = program.OpenReadOnly;
                    program.Window.Open(path);

                    var commandCentre = (GenericView)program.Presenter.GetOpenFormOfType(UIViewType.CommandCentre);
                    // Find searches all descendants by name, and Single requires exactly one
                    // button named AccountList.
                    commandCentre.Controls.Find("AccountList", true).OfType<Button>().Single().PerformClick();
                    Assert.NotNull(program.Presenter.GetOpenFormOfType(UIViewType.AccountList));
                    // The accounts are read through the opened file's own context, so these names
                    // come from the created file and not from the settings object.
                    var accounts = program.Presenter.MainContext.CreateService<IAccountService>().GetAllItems();
                    Assert.Contains(accounts, a => a.Name == "Food Sales");
                    Assert.Contains(accounts, a => a.Name == "Cheque Account");
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void An_unactivated_company_file_opens_only_read_only_after_the_activation_wizard()
        {
            // Uses a unique folder under the temp path; the finally block deletes it together with
            // everything inside it.
            var folder = Path.Combine(Path.GetTempPath(), "huxley-" + Guid.NewGuid().ToString("N"));
            var path = Path.Combine(folder, "Unactivated.myox");
            var database = CompanyFileDatabase.Create(path);
            // The serial number is written into the file's settings, and Save persists it before
            // any window opens the file.
            database.Single<CompanySettings>().SerialNumber = "123456789012";
            database.Save();
            try
            {
                using (var program = new Program())
                {
                    // First attempt: the wizard is answered by trying to activate. That attempt
                    // fails with an alert, and the file must not end up open.
                    program.Presenter.Answer = program.TryToActivate;
                    program.Window.Open(path);
                    // Single also proves this is the only alert so far.
                    Assert.StartsWith("The company file could not be activated.", program.Alerts.Messages.Single());
                    var wizard = program.Presenter.Dialogs.Single();
                    Assert.Equal(UIViewType.FileApplication_ActivationWizard, wizard.ViewType);
                    // Parameters[0] carries the activate-later option and Parameters[1] carries
                    // the licence the wizard was shown for.
                    Assert.Equal(ActivateLaterOptions.ReadOnlyOnly, wizard.EntityInfo.Parameters[0]);
                    Assert.False(((IUICompanyFileLicence)wizard.EntityInfo.Parameters[1]).IsActivated);
                    Assert.Null(program.Presenter.ActiveCompanyFile);
                    Assert.Null(program.Presenter.GetOpenFormOfType(UIViewType.CommandCentre));

                    // Second attempt: answering with the read-only choice opens the file at the
                    // Command Centre with a read-only context.
                    program.Presenter.Answer = program.OpenReadOnly;
                    program.Window.Open(path);
                    Assert.NotNull(program.Presenter.GetOpenFormOfType(UIViewType.CommandCentre));
                    Assert.True(program.Presenter.MainContext.IsReadOnly);

                    // Clearing Dialogs and answering null shows which dialog a later open asks
                    // for. After one read-only open, that dialog is the read-only licensing
                    // summary rather than the wizard.
                    program.Presenter.Dialogs.Clear();
                    program.Presenter.Answer = (viewType, entityInfo) => null;
                    // CloseCompanyFile returns true once the file is closed.
                    Assert.True(program.Window.CloseCompanyFile());
                    program.Window.Open(path);
                    Assert.Equal(UIViewType.FileApplication_ReadOnlyLicensingSummary, program.Presenter.Dialogs.Single().ViewType);
                    Assert.True(program.Presenter.MainContext.IsReadOnly);
                    // Still only the alert from the failed activation; neither read-only open
                    // raised another.
                    Assert.Single(program.Alerts.Messages);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void A_missing_company_file_is_reported_and_not_opened()
        {
            using (var program = new Program())
            {
                // The folder part is a fresh Guid that is never created, so the file cannot exist.
                program.Window.Open(Path.Combine(Path.GetTempPath(), "huxley-" + Guid.NewGuid().ToString("N"), "Missing.myox"));
                Assert.Contains("cannot be found", program.Alerts.Messages.Single());
                Assert.Null(program.Presenter.ActiveCompanyFile);
                // No dialog was requested: opening stopped at the missing-file alert.
                Assert.Empty(program.Presenter.Dialogs);
            }
        }

        [Fact]
        public void Closing_a_company_file_with_unsaved_changes_asks_first()
        {
            using (var file = new OpenCompanyFile())
            {
                // Cancel is the answer given to the save prompt.
                var alerts = new RecordingAlert { Answer = DialogResult.Cancel };
                file.Presenter.MessageBoxAlert = alerts;
                file.Window.Show();
                // Opens a new category record and edits it without saving, leaving unsaved
                // changes.
                var category = file.Open<CategoryController>(UIViewType.Product_Category, new EntityInfo(null, null, EditMode.New));
                category.DataRecord.CategoryNumber = "STH";
                category.DataRecord.Name = "South";

                // Cancelling the prompt keeps the file open, so the close returns false.
                Assert.False(file.Window.CloseCompanyFile());
                Assert.Equal("Save the changes to this record?", alerts.Messages.Single());
                Assert.NotNull(file.Presenter.ActiveCompanyFile);

                // No discards the changes, so the close succeeds. Reading the file afresh then
                // shows that no category was written.
                alerts.Answer = DialogResult.No;
                Assert.True(file.Window.CloseCompanyFile());
                Assert.Null(file.Presenter.ActiveCompanyFile);
                Assert.Empty(CompanyFileDatabase.Open(file.Path).Table<VALNEVIK.Huxley.Data.Category>());
            }
        }
    }
}
