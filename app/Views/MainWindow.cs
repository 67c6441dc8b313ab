using System;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.Helpers.NewCompanyFileService;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Application;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Users;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.App.Views
{
    /// <summary>
    /// The main MDI window: opens, creates and closes company files, and opens each screen of the
    /// open company file as a child window.
    /// </summary>
    public class MainWindow : Form
    {
        private const string ProductTitle = "Huxley";
        private const string FileFilter = "Company files (*.myox)|*.myox|All files (*.*)|*.*";

        private readonly CompanyFileActivationCheckerFactory _activationCheckerFactory = (licence, presenter, alert, name, service, preferences) => new CompanyFileActivationChecker(licence, presenter, alert, name, service, preferences);
        private readonly ToolStripMenuItem _closeItem;
        private readonly ToolStripMenuItem _screensMenu;

        public MainWindow()
        {
            Text = ProductTitle;
            IsMdiContainer = true;
            Width = 1024;
            Height = 768;
            StartPosition = FormStartPosition.CenterScreen;

            var menu = new MenuStrip();
            var fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add("&New Company File...", null, (s, e) => NewCompanyFile());
            fileMenu.DropDownItems.Add("&Open Company File...", null, (s, e) => OpenCompanyFile());
            fileMenu.DropDownItems.Add("&Library...", null, (s, e) => OpenFromLibrary());
            _closeItem = new ToolStripMenuItem("&Close Company File", null, (s, e) => CloseCompanyFile());
            fileMenu.DropDownItems.Add(_closeItem);
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("E&xit", null, (s, e) => Close());
            _screensMenu = new ToolStripMenuItem("&Screens");
            foreach (var viewType in UIViewPresenter.ViewTypes.Where(v => v != UIViewType.Welcome && v != UIViewType.LibraryBrowser && v != UIViewType.NewCompanyFile).OrderBy(v => v.ToString()))
            {
                _screensMenu.DropDownItems.Add(viewType.ToString(), null, (s, e) => Presenter.ShowUIView(viewType, EntityInfo.Empty));
            }
            var windowMenu = new ToolStripMenuItem("&Window");
            menu.Items.AddRange(new ToolStripItem[] { fileMenu, _screensMenu, windowMenu });
            menu.MdiWindowListItem = windowMenu;
            MainMenuStrip = menu;
            Controls.Add(menu);
            UpdateCompanyFileState();
        }

        public UIViewPresenter Presenter { get; set; }

        private CompanyFileDatabase CompanyFile => Presenter?.ActiveCompanyFile as CompanyFileDatabase;

        protected override void OnShown(EventArgs e)
        {
            Presenter.ActiveCompanyFileChanged += (s, args) => UpdateCompanyFileState();
            base.OnShown(e);
            if (CompanyFile == null && UIViewPresenter.GetControllerType(UIViewType.Welcome) != null)
            {
                var chosen = Presenter.ShowUIViewDialog(UIViewType.Welcome, new EntityInfo(null, null, MRUManager.GetInstance(), Presenter.Application)) as CompanyFileInformation;
                if (chosen != null)
                {
                    Open(chosen.CompanyFileName);
                }
            }
        }

        private void UpdateCompanyFileState()
        {
            _closeItem.Enabled = _screensMenu.Enabled = CompanyFile != null;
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

        /// <summary>The library browser, opened to choose a company file, answers its name.</summary>
        private void OpenFromLibrary()
        {
            var fileName = Presenter.ShowUIViewDialog(UIViewType.LibraryBrowser, new EntityInfo(null, null, LibraryBrowserActionParameter.OpenFile)) as string;
            if (fileName != null && CloseCompanyFile())
            {
                Open(fileName);
            }
        }

        public void Open(string path)
        {
            try
            {
                var database = CompanyFileDatabase.Open(path);
                var displayName = database.Table<CompanySettings>().FirstOrDefault()?.CompanyName ?? database.FileName;
                Presenter.SetActiveCompanyFile(database);
                if (!Equals(Presenter.ShowUIViewDialog(UIViewType.Login, new EntityInfo(null, null, EditMode.None, database.FilePath, displayName)), LoginResult.LoginSuccessful)
                    || !CheckCompanyFileActivation(displayName))
                {
                    Presenter.SetActiveCompanyFile(null);
                    return;
                }
                MRUManager.GetInstance().Add(new CompanyFileInformation { CompanyFileName = database.FilePath, CompanyFileDisplayName = displayName, LastOpened = DateTime.Now });
            }
            catch (Exception ex)
            {
                Presenter.MessageBoxAlert.Show(MessageBoxAlertType.Error, ex.Message, ProductTitle);
                return;
            }
            Presenter.ShowUIView(UIViewType.CommandCentre, new EntityInfo(null, null, EditMode.None, CommandCentreTabType.Accounts, new DateTimeProvider(), new ReportFactoryWrapper(), new BrowserUtility()));
        }

        /// <summary>
        /// Runs the licence checks on the file just opened; false when it is not to be used. The
        /// main context is made again afterwards, so it reads the licence as the check left it.
        /// </summary>
        private bool CheckCompanyFileActivation(string companyFileDisplayName)
        {
            var context = Presenter.GetNewContext(UIViewType.CSMDIParent);
            var activationChecker = _activationCheckerFactory(Presenter.ActiveCompanyFile.Licence, Presenter, Presenter.MessageBoxAlert, companyFileDisplayName, context.CreateService<ILicenceService>(false), context.CompanyPreferences);
            if (!activationChecker.Check())
            {
                return false;
            }
            Presenter.RefreshActiveCompanyFile();
            return true;
        }

        /// <summary>Closes every screen and then the company file; false when a screen stayed open.</summary>
        public bool CloseCompanyFile()
        {
            if (!Presenter.CloseAllFormsExcept().Result)
            {
                return false;
            }
            Presenter.SetActiveCompanyFile(null);
            return true;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = !CloseCompanyFile();
            base.OnFormClosing(e);
        }
    }
}
