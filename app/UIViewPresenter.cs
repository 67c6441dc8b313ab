using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.App.Views;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.App
{
    /// <summary>
    /// Opens screens: finds the controller of a view type, initialises it with a new context and
    /// shows it in the generic view, as an MDI child of the main window or as a modal dialog.
    /// </summary>
    public class UIViewPresenter : IUIViewPresenter
    {
        private const string ControllerNamespace = "VALNEVIK.Huxley.UI.Controllers.";

        /// <summary>
        /// Controller class of each view type, by name, so a view type whose controller is not in
        /// the build yet resolves to nothing and shows that the screen is not available.
        /// </summary>
        private static readonly Dictionary<UIViewType, string> ControllerNames = new Dictionary<UIViewType, string>
        {
            { UIViewType.Activity, "TimeBilling.ActivityDetailController" },
            { UIViewType.AccountList, "Accounts.AccountListController" },
            { UIViewType.ActivityList, "TimeBilling.ActivityListController" },
            { UIViewType.BackupRestore, "BackupRestore.BackupController" },
            { UIViewType.BackupRestoreConfirmation, "BackupRestore.BackupAlertAdviseController" },
            { UIViewType.BusinessInsights, "Accounts.BusinessInsightsCashPositionController" },
            { UIViewType.Card, "Cards.CardDetailController" },
            { UIViewType.CardList, "Cards.CardListController" },
            { UIViewType.CategoryList, "Category.CategoryListController" },
            { UIViewType.ChangeSerialNumber, "ActivationAndConfirmation.ChangeSerialNumberController" },
            { UIViewType.CheckInCompanyFile, "Sync.CheckInCompanyFileController" },
            { UIViewType.CommandCentre, "CommandCentre.CommandCentreController" },
            { UIViewType.CurrencyList, "Currency.CurrencyListController" },
            { UIViewType.DatabaseSelection, "DatabaseSelection.DatabaseSelectionController" },
            { UIViewType.ExportForms, "ImportExportForms.ExportFormsController" },
            { UIViewType.FileApplication_ActivationWizard, "ActivationAndConfirmation.ActivationController" },
            { UIViewType.FileApplication_ConfirmationWizard, "ActivationAndConfirmation.ConfirmationController" },
            { UIViewType.FindTransactions, "FindTransactions.FindTransactionsAccountController" },
            { UIViewType.ImportForms, "ImportExportForms.ImportFormsController" },
            { UIViewType.InTray, "InTray.InTrayController" },
            { UIViewType.InTrayLinkToExisting, "InTray.LinkExistingBillController" },
            { UIViewType.InTrayLinkToExistingSpendMoney, "InTray.LinkExistingSpendMoneyController" },
            { UIViewType.ItemList, "InventoryItems.ItemListController" },
            { UIViewType.JobList, "Jobs.JobListController" },
            { UIViewType.LeaveTrackingInfo, "Payroll.ProcessPayroll.LeaveTrackingInfoController" },
            { UIViewType.LibraryBrowser, "Library.LibraryBrowserController" },
            { UIViewType.Location, "Locations.LocationController" },
            { UIViewType.LocationList, "Locations.LocationListController" },
            { UIViewType.ManagePayments, "Payroll.ARLive.ManagePaymentsController" },
            { UIViewType.NewCompanyFile, "EasySetupAssistants.NewCompanyFileController" },
            { UIViewType.PayBill, "Purchases.PayBillController" },
            { UIViewType.PaySuperannuation, "Payroll.ARLive.PaySuperannuationController" },
            { UIViewType.Preferences, "Setup.PreferencesController" },
            { UIViewType.PrintAdvicesEmail, "Banking.PrintAdvicesEmailController" },
            { UIViewType.ProcessPayroll, "Payroll.ProcessPayroll.ARLive.ProcessPayrollController" },
            { UIViewType.Product_Category, "Category.CategoryController" },
            { UIViewType.PurchaseBill, "Purchases.PurchaseBillController" },
            { UIViewType.ReceiveMoney, "Banking.ReceiveMoneyController" },
            { UIViewType.ReceivePayment, "Sales.ReceivePaymentController" },
            { UIViewType.RecordJournal, "RecordJournal.RecordJournalController" },
            { UIViewType.RecurringTransactions, "RecurringTransactions.RecurringTransactionsController" },
            { UIViewType.Restore, "BackupRestore.RestoreController" },
            { UIViewType.SaleInvoice, "Sales.SaleInvoiceController" },
            { UIViewType.SpendMoney, "Banking.SpendMoneyController" },
            { UIViewType.SuperRateChangeAssistant, "Payroll.SuperRateChangeAssistant.SuperRateChangeAssistantController" },
            { UIViewType.TaxCodeList, "TaxCodes.TaxCodeListController" },
            { UIViewType.ToDoList, "ToDoList.ToDoListController" },
            { UIViewType.TransactionJournal, "CashTransactions.TransactionJournalController" },
            { UIViewType.TransferMoney, "Accounts.TransferMoneyController" },
            { UIViewType.UpdateDownload, "Update.UpdateDownloadController" },
            { UIViewType.UpdateNotify, "Update.UpdateNotifyController" },
            { UIViewType.Welcome, "Welcome.WelcomeController" },
        };

        /// <summary>What a dialog answers when it is closed without a choice, where that is not a dialog result.</summary>
        private static readonly Dictionary<UIViewType, object> CancelAnswers = new Dictionary<UIViewType, object>
        {
            { UIViewType.FileApplication_ActivationWizard, UI.Model.Facades.ActivationAndConfirmation.ActivationOptions.Cancel },
            { UIViewType.FileApplication_ConfirmationWizard, UI.Model.Facades.ActivationAndConfirmation.ConfirmationOptions.Cancel },
        };

        private readonly Form _mainWindow;
        private readonly Func<UIViewPresenter, UIViewType, IUIContext> _contextFactory;
        private readonly List<GenericView> _views = new List<GenericView>();
        private readonly List<Form> _hiddenModals = new List<Form>();
        private object _activeCompanyFile;
        private IUIContext _mainContext;
        private WaitAnimation _waitAnimation;

        public UIViewPresenter(Form mainWindow, Func<UIViewPresenter, UIViewType, IUIContext> contextFactory)
        {
            _mainWindow = mainWindow;
            _contextFactory = contextFactory;
        }

        public event EventHandler ActiveCompanyFileChanged;

        /// <summary>Where the main window and the screens tell and ask the user things.</summary>
        public IMessageBoxAlert MessageBoxAlert { get; set; } = new MessageBoxAlert();

        public IUICompanyFile ActiveCompanyFile => _activeCompanyFile as IUICompanyFile;

        public bool IsForcedCompanyLogout { get; private set; }

        public IUIProductProfile ProductProfile => MainContext?.ProductProfile;

        /// <summary>The context of the main window over the active company file.</summary>
        public IUIContext MainContext => _mainContext ?? (_activeCompanyFile == null ? null : _mainContext = GetNewContext(UIViewType.CSMDIParent));

        public static IEnumerable<UIViewType> ViewTypes => ControllerNames.Keys;

        public static Type GetControllerType(UIViewType viewType)
        {
            return ControllerNames.TryGetValue(viewType, out string name) ? typeof(UIViewPresenter).Assembly.GetType(ControllerNamespace + name) : null;
        }

        /// <summary>Makes the given company file the active one (null closes it) and tells listeners.</summary>
        public void SetActiveCompanyFile(object companyFile)
        {
            (_mainContext as IDisposable)?.Dispose();
            _mainContext = null;
            _activeCompanyFile = companyFile;
            if (companyFile != null)
            {
                IsForcedCompanyLogout = false;
            }
            ActiveCompanyFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public IUIApplication Application { get; private set; }

        public void SetApplication(IUIApplication application)
        {
            Application = application;
        }

        public IUIContext GetNewContext(UIViewType viewType)
        {
            return _contextFactory(this, viewType);
        }

        public void ShowUIView(UIViewType viewType, EntityInfo entityInfo)
        {
            ShowUIView(viewType, entityInfo, null);
        }

        public void ShowUIView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod)
        {
            var view = CreateView(viewType, entityInfo, refreshMethod, null, false);
            if (view == null)
            {
                return;
            }
            view.MdiParent = _mainWindow;
            view.Show();
        }

        public object ShowUIViewDialog(UIViewType viewType)
        {
            return ShowUIViewDialog(viewType, EntityInfo.Empty, null, null);
        }

        public object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo)
        {
            return ShowUIViewDialog(viewType, entityInfo, null, null);
        }

        public object ShowUIViewDialog(BeginNotificationRefreshMethod refreshMethod, UIViewType viewType, EntityInfo entityInfo)
        {
            return ShowUIViewDialog(viewType, entityInfo, null, refreshMethod);
        }

        public object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, IUIContext context)
        {
            return ShowDialog(viewType, CreateView(viewType, entityInfo, null, context, true), null);
        }

        public virtual object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod)
        {
            return ShowDialog(viewType, CreateView(viewType, entityInfo, refreshMethod, null, true), owner as IWin32Window);
        }

        /// <summary>
        /// A dialog answers the controller's record, or the list item chosen, when the user
        /// confirmed it, otherwise how the dialog was closed.
        /// </summary>
        private object ShowDialog(UIViewType viewType, GenericView view, IWin32Window owner)
        {
            CancelAnswers.TryGetValue(viewType, out object cancel);
            if (view == null)
            {
                return cancel ?? DialogResult.Cancel;
            }
            using (view)
            {
                view.Result = cancel;
                var result = view.ShowDialog(owner ?? _mainWindow);
                return result == DialogResult.OK ? view.Result ?? (object)view.DataRecord ?? view.SelectedItem ?? result : cancel ?? result;
            }
        }

        private GenericView CreateView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod, IUIContext context, bool isDialog)
        {
            var controllerType = GetControllerType(viewType);
            if (controllerType == null)
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Information, "The screen \"" + viewType + "\" is not available in this version.", _mainWindow.Text);
                return null;
            }
            var controller = (IController)Activator.CreateInstance(controllerType);
            GenericView view;
            try
            {
                controller.InitializeController(context ?? UIContextFactory.ForController(GetNewContext(viewType), controllerType), entityInfo ?? EntityInfo.Empty);
                view = new GenericView(viewType, controller, refreshMethod, isDialog, MessageBoxAlert);
            }
            catch (Exception ex)
            {
                var error = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                if (!controller.HandlePerformActionException(error))
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Error, error.Message, _mainWindow.Text);
                }
                controller.Dispose();
                return null;
            }
            _views.Add(view);
            view.FormClosed += (sender, e) => _views.Remove(view);
            view.Disposed += (sender, e) => _views.Remove(view);
            return view;
        }

        private IEnumerable<GenericView> OpenViews(UIViewType viewType)
        {
            return _views.Where(v => v.ViewType == viewType).ToList();
        }

        public bool HasFormsOpen(UIViewType viewType)
        {
            return OpenViews(viewType).Any();
        }

        public bool HasFormsOpenExceptTypes(params UIViewType[] viewTypes)
        {
            return _views.Any(v => !viewTypes.Contains(v.ViewType));
        }

        /// <summary>Brings forward the first open screen of the type (on the given entity id, when one is given).</summary>
        public bool ReactivateFirstFormOfType(UIViewType viewType, object id = null)
        {
            var view = OpenViews(viewType).FirstOrDefault(v => id == null || Equals(v.Controller.EntInfo?.Id, id));
            view?.Activate();
            return view != null;
        }

        public void CloseEntityFormIfOpen(UIViewType viewType, Type entityType, object id)
        {
            foreach (var view in OpenViews(viewType).Where(v => v.Controller.EntInfo?.EntityType == entityType && Equals(v.Controller.EntInfo?.Id, id)))
            {
                view.Close();
            }
        }

        public object GetOpenFormOfType(UIViewType viewType)
        {
            return OpenViews(viewType).FirstOrDefault();
        }

        public string GetActiveFormName()
        {
            var active = Form.ActiveForm == _mainWindow ? _mainWindow.ActiveMdiChild : Form.ActiveForm;
            return (active as GenericView)?.ViewType.ToString() ?? active?.Name;
        }

        public void HideConfirmationMessageOnOpenWindows()
        {
            foreach (var view in _views)
            {
                view.ConfirmOnClose = false;
            }
        }

        public void HideAllModalsExcept(params Form[] forms)
        {
            foreach (var view in _views.Where(v => v.Modal && v.Visible && !forms.Contains(v)))
            {
                view.Hide();
                _hiddenModals.Add(view);
            }
        }

        public void ShowHiddenModals()
        {
            foreach (var form in _hiddenModals.Where(f => !f.IsDisposed))
            {
                form.Show();
            }
            _hiddenModals.Clear();
        }

        /// <summary>Closes every open screen but the given ones; true when all of them closed.</summary>
        public Task<bool> CloseAllFormsExcept(params Form[] forms)
        {
            foreach (var view in _views.Where(v => !forms.Contains(v)).ToList())
            {
                view.Close();
            }
            return Task.FromResult(_views.All(forms.Contains));
        }

        /// <summary>Closes every screen without asking and then the company file.</summary>
        public void InvokeForceCompanyLogout(string localCopyFileName = null)
        {
            IsForcedCompanyLogout = true;
            HideConfirmationMessageOnOpenWindows();
            CloseAllFormsExcept();
            SetActiveCompanyFile(null);
        }

        public void RefreshActiveCompanyFile()
        {
            SetActiveCompanyFile(_activeCompanyFile);
        }

        public IDisposable CreateWaitAnimation(string message, bool disableForm = false, bool showSpinner = true, bool topMost = false, string title = null)
        {
            return _waitAnimation = new WaitAnimation(_mainWindow, message, disableForm ? Form.ActiveForm : null);
        }

        public void EndWorkingScreen()
        {
            _waitAnimation?.Dispose();
        }

        /// <summary>Wait cursor and message in the main window's title, with the form disabled if asked, until disposed.</summary>
        private class WaitAnimation : IDisposable
        {
            private readonly Form _mainWindow;
            private readonly Form _disabledForm;
            private readonly string _title;

            public WaitAnimation(Form mainWindow, string message, Form formToDisable)
            {
                _mainWindow = mainWindow;
                _title = mainWindow.Text;
                _disabledForm = formToDisable;
                if (!string.IsNullOrEmpty(message))
                {
                    mainWindow.Text = _title + " - " + message;
                }
                if (_disabledForm != null)
                {
                    _disabledForm.Enabled = false;
                }
                Cursor.Current = Cursors.WaitCursor;
            }

            public void Dispose()
            {
                _mainWindow.Text = _title;
                if (_disabledForm != null)
                {
                    _disabledForm.Enabled = true;
                }
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
