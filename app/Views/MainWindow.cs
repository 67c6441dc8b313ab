using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Application;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The main MDI window: opens, creates and closes company files through its controller, and
    /// opens each screen of the open company file as a child window.
    /// </summary>
    public class MainWindow : Form
    {
        private const string ProductTitle = "Huxley";
        private const int ScreensPerMenu = 30;
        private const string FileFilter = "Company files (*.myox)|*.myox|All files (*.*)|*.*";

        public static readonly CompanyFileActivationCheckerFactory ActivationCheckerFactory = (licence, presenter, alert, name, service, preferences) => new CompanyFileActivationChecker(licence, presenter, alert, name, service, preferences);
        private readonly ToolStripMenuItem _closeItem;
        private readonly ToolStripMenuItem _activateItem;
        private CSMDIParentController _controller;
        private readonly ToolStripMenuItem _screensMenu;

        public MainWindow()
        {
            Text = ProductTitle;
            IsMdiContainer = true;
            Width = 1024;
            Height = 768;
            StartPosition = FormStartPosition.CenterScreen;

            var menu = new MenuStrip();
            // Every item carries the menu's font before it is first measured: under Mono an item that has neither measures its text with a new font
            // of its own each time, which nothing holds during the measure, so the finalizer thread may free it while libgdiplus still reads it.
            ToolStripMenuItem Item(string text, EventHandler click) => new ToolStripMenuItem(text, null, click) { Font = menu.Font };
            var fileMenu = new ToolStripMenuItem("&File") { Font = menu.Font };
            fileMenu.DropDownItems.Add(Item("&New Company File...", (s, e) => NewCompanyFile()));
            fileMenu.DropDownItems.Add(Item("&Open Company File...", (s, e) => OpenCompanyFile()));
            fileMenu.DropDownItems.Add(Item("&Library...", (s, e) => OpenFromLibrary()));
            _closeItem = Item("&Close Company File", (s, e) => CloseCompanyFile());
            fileMenu.DropDownItems.Add(_closeItem);
            _activateItem = Item("&Activate Company File...", (s, e) => Controller.ShowActivationWizard());
            fileMenu.DropDownItems.Add(_activateItem);
            fileMenu.DropDownItems.Add(Item("&Upload Company File...", (s, e) => UploadCompanyFile()));
            fileMenu.DropDownItems.Add(Item("Check &Out Company File...", (s, e) => CheckOutCompanyFile()));
            fileMenu.DropDownItems.Add(Item("Check &In Company File...", (s, e) => CheckInCompanyFile()));
            // Backing up and restoring go online where the file's preferences choose online backups.
            fileMenu.DropDownItems.Add(Item("&Back Up...", (s, e) => { if (CompanyFile != null) Presenter.ShowUIView(Controller.UseOnlineBackupRestore() ? UIViewType.OnlineBackup : UIViewType.BackupRestore, EntityInfo.Empty); }));
            fileMenu.DropDownItems.Add(Item("&Restore...", (s, e) => { if (CompanyFile != null) Presenter.ShowUIView(Controller.UseOnlineBackupRestore() ? UIViewType.OnlineRestore : UIViewType.Restore, EntityInfo.Empty); }));
            fileMenu.DropDownItems.Add(new ToolStripSeparator { Font = menu.Font });
            fileMenu.DropDownItems.Add(Item("E&xit", (s, e) => Close()));
            _screensMenu = new ToolStripMenuItem("&Screens") { Font = menu.Font };
            // Under Mono a drop-down neither scrolls nor passes the screen's height: the screens, by name, go in submenus of ScreensPerMenu, each named by its first and last.
            // Each drop-down lays its items out once when filled, not once per item added (under Mono every layout measures each item's text anew).
            _screensMenu.DropDown.SuspendLayout();
            foreach (var part in UIViewPresenter.ViewTypes.Where(v => !UIViewPresenter.OpenedFromParent.ContainsKey(v)).OrderBy(v => v.ToString()).Select((v, i) => new { v, i }).GroupBy(x => x.i / ScreensPerMenu, x => x.v))
            {
                var screens = new ToolStripMenuItem(part.First() + " - " + part.Last()) { Font = menu.Font };
                screens.DropDown.SuspendLayout();
                screens.DropDownItems.AddRange(part.Select(v => Item(v.ToString(), (s, e) => Presenter.ShowUIView(v, EntityInfo.Empty))).ToArray());
                screens.DropDown.ResumeLayout();
                _screensMenu.DropDownItems.Add(screens);
            }
            _screensMenu.DropDown.ResumeLayout();
            var windowMenu = new ToolStripMenuItem("&Window") { Font = menu.Font };
            menu.Items.AddRange(new ToolStripItem[] { fileMenu, _screensMenu, windowMenu });
            menu.MdiWindowListItem = windowMenu;
            MainMenuStrip = menu;
            Controls.Add(menu);
            UpdateCompanyFileState();
        }

        public UIViewPresenter Presenter { get; set; }

        public CSMDIParentViewModel ViewModel { get; } = new CSMDIParentViewModel();

        /// <summary>The window's controller; made over the presenter on first use when the program gave none.</summary>
        public CSMDIParentController Controller
        {
            get { return _controller ?? (Controller = new CSMDIParentController(Presenter, Presenter.MessageBoxAlert, ViewModel, ActivationCheckerFactory, Presenter.Application)); }
            set
            {
                _controller = value;
                // The file's child windows close with it; a dialog open over them (the upload's, which closes the file) stays.
                _controller.CloseAllChildFormsRequest += (s, e) => e.Handled = Presenter.CloseAllFormsExcept(Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()).Result;
            }
        }

        private CompanyFileDatabase CompanyFile => Presenter?.ActiveCompanyFile as CompanyFileDatabase;

        protected override void OnShown(EventArgs e)
        {
            Presenter.ActiveCompanyFileChanged += (s, args) => UpdateCompanyFileState();
            base.OnShown(e);
            if (CompanyFile == null && UIViewPresenter.GetControllerType(UIViewType.Welcome) != null)
            {
                // The welcome screen answers the file chosen, or the screen that makes or finds one.
                var chosen = Presenter.ShowUIViewDialog(UIViewType.Welcome, new EntityInfo(null, null, MRUManager.GetInstance(), Presenter.Application));
                if (chosen is CompanyFileInformation file)
                {
                    Open(file.CompanyFileName);
                }
                else if (Equals(chosen, UIViewType.NewCompanyFile))
                {
                    NewCompanyFile();
                }
                else if (Equals(chosen, UIViewType.LibraryBrowser))
                {
                    OpenFromLibrary();
                }
            }
        }

        private void UpdateCompanyFileState()
        {
            _closeItem.Enabled = _activateItem.Enabled = _screensMenu.Enabled = CompanyFile != null;
            ViewModel.CompanyFile = CompanyFile;
            Text = CompanyFile == null ? ProductTitle : ProductTitle + " - " + CompanyFile.FileName;
        }

        /// <summary>The new company file assistant answers the settings of the new file, which is then made and opened.</summary>
        private void NewCompanyFile()
        {
            if (!CloseCompanyFile())
            {
                return;
            }
            var settings = (Presenter.ShowUIViewDialog(UIViewType.NewCompanyFile, new EntityInfo(EditMode.New)) as IUIObject)?.GetBusinessObject() as INewCompanyFileSettings;
            if (settings == null)
            {
                return;
            }
            try
            {
                var context = Presenter.GetNewContext(UIViewType.NewCompanyFile);
                Open(context.CreateService<INewCompanyFileServiceHelper>().CreateCompanyFile(settings));
            }
            catch (Exception ex)
            {
                Presenter.MessageBoxAlert.Show(MessageBoxAlertType.Error, ex.Message, ProductTitle);
            }
        }

        private void OpenCompanyFile()
        {
            using (var dialog = new OpenFileDialog { Filter = FileFilter, Title = "Open Company File" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && CloseCompanyFile())
                {
                    Open(dialog.FileName);
                }
            }
        }

        private void UploadCompanyFile()
        {
            using (var dialog = new OpenFileDialog { Filter = FileFilter, Title = "Upload Company File" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    UploadCompanyFile(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// The controller uploads the offline company file chosen to an online file (signing in online first), which is then opened;
        /// an upload that could not sign in is told to the user.
        /// </summary>
        public void UploadCompanyFile(string path)
        {
            var online = Controller.UploadOfflineCompanyFile(path);
            if (online != null)
            {
                Open(online.CompanyFileName);
            }
            else if (!Presenter.Application.LoggedIntoCloud)
            {
                Presenter.MessageBoxAlert.Show(MessageBoxAlertType.Information, "The company file was not uploaded: nobody is signed in online.", ProductTitle);
            }
        }

        /// <summary>
        /// The online file open is checked out: the coordinator downloads a local copy and marks the online file
        /// checked out; the copy is opened when the user asks.
        /// </summary>
        public void CheckOutCompanyFile()
        {
            if (CompanyFile?.IsOnlineFile != true)
            {
                return;
            }
            var context = Presenter.MainContext;
            var links = new global::Huxley.Sync.Client.SyncLinkCreationService();
            var checkout = new CheckoutCompanyFileCoordinator(Presenter, Presenter.MessageBoxAlert, context.CreateService<VALNEVIK.Huxley.API.Services.Entities.IUserService>(), Presenter.Application,
                new global::Huxley.Sync.Client.FileSyncService(), links, new global::Huxley.Sync.Client.SyncFileOperations(), context.CreateService<VALNEVIK.Huxley.API.Services.CompanyFile.ILicenceService>(),
                new WritableCompanyFileHelper(Presenter, Presenter.Application, new OnlineCompanyFileHelper()), Presenter.Application.CreateCollabService<VALNEVIK.Huxley.Collaboration.Interfaces.ICloudFileClientService>(), CompanyFile.Preferences);
            var id = CompanyFile.Id;
            checkout.Checkout(CompanyFile);
            if (checkout.OpenOfflineFile)
            {
                Open(links.GetLocalFilePathForOnlineFile(id));
            }
        }

        /// <summary>
        /// The local copy open of an online file is checked in through src's check-in helper: its checks (the online
        /// file's subscription among them), then the check-in dialog puts the copy's changes online.
        /// </summary>
        public void CheckInCompanyFile()
        {
            var links = new global::Huxley.Sync.Client.SyncLinkCreationService();
            var onlineId = CompanyFile == null || CompanyFile.IsOnlineFile || !links.IsSyncEnabled(CompanyFile.FilePath) ? Guid.Empty : links.GetCompanyFileGuidForLocalFile(CompanyFile.FilePath);
            var context = onlineId == Guid.Empty ? null : Presenter.GetNewContext(UIViewType.CSMDIParent);
            if (context == null || !CloseCompanyFile())
            {
                return;
            }
            var scheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
            var collab = Presenter.Application.CreateCollabService<VALNEVIK.Huxley.Collaboration.Interfaces.ICloudFileClientService>();
            CheckInCompanyFileHelper.CheckInCompanyFile(Presenter, context, (files, syncLinks) => new DiscardLocalChangesHelper(files, syncLinks),
                (alert, application, syncLinks, files, presenter, discard, ui) => new CheckInCompanyFileCoordinator(alert, syncLinks, files, collab, presenter,
                    new CheckoutRevisionValidator(alert, syncLinks, discard, collab, ui), path => new global::Huxley.Sync.Provision.MyoxSyncProvisionService(path), new ValnevikPortalSettingsHelper(), ui),
                Presenter.MessageBoxAlert, Presenter.Application, scheduler, new global::Huxley.Sync.Client.SyncFileOperations(), onlineId);
        }

        /// <summary>The library browser, opened to choose a company file, answers its name.</summary>
        private void OpenFromLibrary()
        {
            var fileName = Presenter.ShowUIViewDialog(UIViewType.LibraryBrowser, new EntityInfo(null, null, LibraryBrowserActionParameter.OpenFile)) as string;
            if (fileName != null && CloseCompanyFile())
            {
                Open(fileName);
            }
        }

        /// <summary>
        /// Opens the file once the controller finds it can be opened, the user signs in and the
        /// controller's licence checks pass; the main context is then made again, so it reads the
        /// licence as the check left it. A file that can't be opened is reported by the controller.
        /// </summary>
        public void Open(string path)
        {
            if (!CloseCompanyFile())
            {
                return;
            }
            try
            {
                if (!Controller.CheckCanOpenCompanyFile(path, out var fileToOpen))
                {
                    return;
                }
                var database = CompanyFileDatabase.Open(fileToOpen);
                var displayName = database.Table<CompanySettings>().FirstOrDefault()?.CompanyName ?? database.FileName;
                Presenter.SetActiveCompanyFile(database);
                ViewModel.CompanyFile = database;
                ViewModel.CompanyFileDisplayName = displayName;
                if (!Equals(Presenter.ShowUIViewDialog(UIViewType.Login, new EntityInfo(null, null, EditMode.None, database.FilePath, displayName)), LoginResult.LoginSuccessful)
                    || !Controller.CheckCompanyFileActivation())
                {
                    Presenter.SetActiveCompanyFile(null);
                    return;
                }
                Presenter.RefreshActiveCompanyFile();
                MRUManager.GetInstance().Add(new CompanyFileInformation { CompanyFileName = fileToOpen, CompanyFileDisplayName = displayName, LastOpened = DateTime.Now });
                Controller.StartCompanyFileLoader();
            }
            catch (HuxleyApplicationException ex)
            {
                Controller.HandleHuxleyApplicationException(ex, path, false, out _);
                return;
            }
            catch (Exception ex)
            {
                Presenter.MessageBoxAlert.Show(MessageBoxAlertType.Error, ex.Message, ProductTitle);
                return;
            }
            ShowCommandCentre();
            Controller.ShowToDoList();
            Controller.ResetPostLoginProcessing();
            Controller.ShowRemindAssignUserRoles();
        }

        /// <summary>The Command Centre of the file opened, on its first tab, with the clock, reports and browser its tiles and links use.</summary>
        public void ShowCommandCentre()
        {
            Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Accounts, new DateTimeProvider(), new ReportFactoryWrapper(), new BrowserUtility()));
        }

        /// <summary>The controller closes the file: every screen is asked to close first; false when one stayed open.</summary>
        public bool CloseCompanyFile()
        {
            return Controller.CloseCompanyFile();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !CloseCompanyFile();
            base.OnFormClosing(e);
        }
    }
}
