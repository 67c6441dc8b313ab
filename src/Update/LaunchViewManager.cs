/*
 * Opens a view from a launch point with the edit mode and parameters that each view type needs.
 * Payroll views open only after PayrollLaunchUtility checks pass, and Preferences opens as a
 * dialog. The bank feeds views get licence and data file details or a computed target view.
 * Register runs the tax table loader instead of showing a view here, and any view type not listed
 * opens in Edit mode.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Application;
    using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
    using VALNEVIK.Huxley.UI.Controllers.Payroll;
    using VALNEVIK.Huxley.UI.Utilities;

    public class LaunchViewManager : ILaunchViewManager
    {
        private readonly IUIContext _context;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly SyncStateHelper _syncStatusHelper;

        public LaunchViewManager(IUIContext context)
            : this(context, new MessageBoxAlert())
        {
        }

        public LaunchViewManager(IUIContext context, IMessageBoxAlert messageBoxAlert)
        {
            this._context = context;
            this._messageBoxAlert = messageBoxAlert;
            // The sync helper is built once from the same context and decides what the bank feeds
            // activation view receives.
            _syncStatusHelper = new SyncStateHelper(_context);
        }

        public void ShowUIViewWithDefaultSetup(UIViewType uiViewType, object pageTab)
        {
            switch (uiViewType)
            {
                case UIViewType.Register:
                {
                    // No view is shown from here for Register; the launch is left to
                    // LaunchLoadTaxTable, using this manager's message box.
                    PayrollLaunchUtility.LaunchLoadTaxTable(this._messageBoxAlert);
                    break;
                }
                case UIViewType.EmployeeSalarySchedule:
                    // The checks short-circuit, so later ones run only if earlier ones pass; if
                    // any fails, nothing is opened.
                    if (PayrollLaunchUtility.IsPayrollSetupComplete()
                        && PayrollLaunchUtility.IsEmployeeCardExists()
                        && PayrollLaunchUtility.IsEmployeeTypeIndividualLabourHireExist())
                    {
                        this._context.Presenter.ShowUIView(UIViewType.EmployeeSalarySchedule, new EntityInfo(EditMode.View));
                    }

                    break;
                case UIViewType.PayrollCategoryList:
                case UIViewType.ProcessPayroll:
                case UIViewType.PayrollActivity:
                case UIViewType.PayrollLiabilities:
                    // When setup is incomplete nothing opens. These views open in Edit mode, and
                    // the two pay category views below open in New mode.
                    if (PayrollLaunchUtility.IsPayrollSetupComplete())
                    {
                        this._context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.Edit));
                    }

                    break;
                case UIViewType.PayCategoryWages:
                case UIViewType.PayCategoryOvertime:
                    if (PayrollLaunchUtility.IsPayrollSetupComplete())
                    {
                        this._context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.New));
                    }

                    break;
                case UIViewType.CreditCards:
                    this._context.Presenter.ShowUIView(UIViewType.CreditCards, EntityInfo.Empty);
                    break;
                case UIViewType.Preferences:
                {
                    PreferencesTabOptions? tabToShow = null;
                    // pageTab is used only when it is a boxed PreferencesTabOptions; anything
                    // else, including null, opens Preferences without a tab argument. The unboxing
                    // cast to the nullable type relies on this check.
                    if (pageTab is PreferencesTabOptions)
                    {
                        tabToShow = (PreferencesTabOptions?)pageTab;
                    }

                    // Both forms pass this class's type, View mode and CommandCentre; the tab is
                    // inserted only when one was given.
                    var entityParams = (!tabToShow.HasValue) ?
                        new EntityInfo(GetType(), null, EditMode.View, UIViewType.CommandCentre) :
                        new EntityInfo(GetType(), null, EditMode.View, tabToShow, UIViewType.CommandCentre);

                    this._context.Presenter.ShowUIViewDialog(UIViewType.Preferences, entityParams);
                    break;
                }
                case UIViewType.BankFeedsActivation:
                {
                    var companySerialNumber = this._context.Presenter.ActiveCompanyFile.Licence.SerialNumber;
                    var syncServiceAvailable = _syncStatusHelper.IsSyncAvailable();
                    // The data file GUID is read only when sync is available or the file is
                    // online. Otherwise Guid.Empty is passed alongside the serial number and the
                    // sync flag.
                    var dataFileGuid = syncServiceAvailable || IsLoggedIntoOnlineCompanyFile ? this._context.Presenter.ActiveCompanyFile.GetDataFileGuid() : System.Guid.Empty;
                    var dataParam = new EntityInfo(null, null, EditMode.View, companySerialNumber, dataFileGuid, syncServiceAvailable);
                    this._context.Presenter.ShowUIView(UIViewType.BankFeedsActivation, dataParam);
                    break;
                }
                case UIViewType.BankFeeds:
                {
                    // BankFeedsNavigationUtility picks which bank feeds window opens, based on the
                    // context.
                    var uiViewToLaunch = BankFeedsNavigationUtility.GetBankFeedsWindowToLaunch(this._context);
                    this._context.Presenter.ShowUIView(uiViewToLaunch, EntityInfo.Empty);
                    break;
                }
                default:
                    this._context.Presenter.ShowUIView(uiViewType, new EntityInfo(EditMode.Edit));
                    break;
            }
        }

        /// <summary>
        ///     A flag indicating the active company file is an online company file
        /// </summary>
        public bool IsLoggedIntoOnlineCompanyFile
        {
            // Returns false, rather than throwing, when no company file is active.
            get { return _context.Presenter.ActiveCompanyFile != null && _context.Presenter.ActiveCompanyFile.IsOnlineFile; }
        }
    }
}
