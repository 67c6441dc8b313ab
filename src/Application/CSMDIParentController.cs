/*
 * Coordinates company file work for the main multi-document window. It checks whether a file can
 * be opened, reads version, serial number, region and product metadata from a local file, a
 * network library server or the cloud service, closes and logs out of the active file, uploads
 * local files to the cloud, and handles activation, sign-in and related prompts. Most public
 * lookups branch on the URI kind in a fixed order: cloud first, then network mode, then local.
 * Each branch gets its data through a short-lived UI context from GetNewMdiParentContext, which
 * also wires decorator-fault prompts. Handlers attached to the active company file run the
 * close-time checks and logout, and they are re-attached whenever the presenter's active file
 * changes. Shared state lives in the view model flags, a cached post-login container, a lazily
 * created authenticator and a single background company file loader, which must be stopped before
 * a new one can start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.CompanyFile;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.CompanyFile;
using VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.Flare;
using VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService;
using VALNEVIK.Huxley.ApplicationServices;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.BusinessLayer.Framework.Core;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;
using VALNEVIK.Huxley.Core.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.ServiceModel.TokenCache;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.AutoUpdates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Collaboration;
using VALNEVIK.Huxley.UI.Controllers.CommandCentre;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.InvoiceFinance;
using VALNEVIK.Huxley.UI.Controllers.Library;
using VALNEVIK.Huxley.UI.Controllers.ProductMessage;
using VALNEVIK.Huxley.UI.Controllers.Upload;
using VALNEVIK.Huxley.UI.Controllers.ViewLogic;
using VALNEVIK.Huxley.UI.Controllers.Welcome;
using VALNEVIK.Huxley.UI.Decorators.Exceptions;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation;
using VALNEVIK.Huxley.UI.Model.Facades.Application;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Context;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.ServiceContext;
using VALNEVIK.Huxley.Utilities.Serialization;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.App.VersionManagement;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities.VersionManagement;
using IPostLoginContainer = VALNEVIK.Huxley.ApplicationServices.Container.API.IPostLoginContainer;
using FormattingUtility = VALNEVIK.Huxley.UI.Framework.Utilities.FormattingUtility;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public partial class CSMDIParentController : IDisposable, ICompanyFileCloser
    {
        #region Constants

        /// <summary>
        /// App setting key used to build the link opened from the employee benefits prompt in
        /// ShowEmployeeBenefitsTask, together with the fallback base address used when the setting
        /// is absent.
        /// </summary>
        private const string _valnevikAppUrlSettingKey = "ValnevikAppUrl";
        /// <summary>
        /// App setting read both by the local metadata reader and by CheckCanOpenLocalFile. When it
        /// is true, .mdf files are accepted besides .myox; the callers pass false as their own
        /// default.
        /// </summary>
        private const string _sqlExpressAllowedKey = "SqlExpressAllowed";
        private const string _valnevikAppDefaultUrl = "https://app.example/";
        private const bool _sqlExpressAllowedDefault = false;

        #endregion

        #region Private Fields

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IAutoUpdatedVersionProvider _autoUpdatedVersionProvider;
        private readonly IUIViewPresenter _uiViewPresenter;
        private readonly IMessageBoxAlert _messageBoxAlert;
        private readonly CSMDIParentViewModel _viewModel;
        private readonly CompanyFileActivationCheckerFactory _activationCheckerFactory;
        private readonly IUIApplication _uiApplication;
        private readonly IReportFactoryWrapper _reportFactoryWrapper;
        private readonly TaskScheduler _uiTaskScheduler;
        /// <summary>
        /// The single background loader for the active file. StartCompanyFileLoader refuses to
        /// create a second one while this is set, and StopCompanyFileLoader or Dispose disposes it
        /// and clears it.
        /// </summary>
        private CompanyFileLoader _companyFileLoader;
        /// <summary>
        /// Public result flags that are reset at the start of each upload. IsUploadFileFailed
        /// becomes true when the upload dialog returns nothing. ChangeSerialNumber takes the value
        /// returned by the validation exception processor in InitiateCompanyFileUpload.
        /// </summary>
        public bool IsUploadFileFailed = false;

        public bool ChangeSerialNumber = false;

        private readonly IOnlineCompanyFileHelper _onlineCompanyFileHelper;
        private readonly ICommunicationExceptionHandler _communicationExceptionHandler;
        private readonly IFileSystem _fileSystem;
        private readonly ILibraryPathHelper _libraryPathHelper;
        /// <summary>
        /// Collaborators that may be injected. When they are left null, the properties and methods
        /// below create them on first use and keep them for later calls.
        /// </summary>
        private ILaunchMSuperUtility _launchMSuperUtility;
        private IIdamAuthenticator _idamAuthenticator;
        private IOnlineBackupRestoreHelper _onlineBackupRestoreHelper;
        private IMyLocalLibraryPathHelper _myLocalLibraryPathHelper;
        /// <summary>
        /// Name of the company property that MaybeShowV19ActivateMessage reads to decide whether to
        /// show its announcement.
        /// </summary>
        private const string V19Migration = "ShowV19MigrationMessage";

        /// <summary>
        /// Keys looked up in the metadata dictionaries read from local files and from library
        /// servers.
        /// </summary>
        private const string SerialNumberName = "SerialNumber";
        private const string ComplianceRegionName = "ComplianceRegion";
        private const string ProductCodeName = "ProductCode";
        private const string RetailManagerFileName = "Retail.txt";
        /// <summary>
        /// Header tags for the retail import file. Both are ten characters long, so swapping one
        /// for the other in UpdateRetailHeader leaves every byte after the header at the same
        /// offset.
        /// </summary>
        private const string ImportedFileTag = "[Imported]";
        private const string ExportedFileTag = "[Exported]";
        /// <summary>
        /// Static and replaceable, so every controller instance shares one service status source.
        /// Both AreCompleteSetOfLocalServersRunning and AreLocatorAndLibraryServersRunning read
        /// from it.
        /// </summary>
        internal static IServiceStatusInfo ServiceStatusInfo = new ServiceStatusInfo();

        public enum ConfirmCheckInIfCheckedOutResult
        {
            None,
            NotCheckedOut,
            Cancel,
            WorkOffline,
            PendingCheckIn,
            CheckInCancelled,
            CheckInFailed,
            DontOpenLive,
            CheckInSucceeded
        }

        /// <summary>
        /// Created on first access when no helper was injected. It supplies the local library root
        /// when a local-library network URI is mapped back to a plain local path.
        /// </summary>
        private IMyLocalLibraryPathHelper MyLocalLibraryPathHelper
        {
            get { return _myLocalLibraryPathHelper ?? (_myLocalLibraryPathHelper = new MyLocalLibraryPathHelper()); }
        }

        private ILaunchMSuperUtility MSuperUtility
        {
            get
            {
                // Built on first access with its own new MDI context and kept afterwards. The
                // super registration status checks therefore reuse one utility for the life of the
                // controller.
                return _launchMSuperUtility ?? (_launchMSuperUtility = new LaunchMSuperUtility(GetNewMdiParentContext()));
            }
        }

        /// <summary>
        /// Cached by GetPostLoginContainer and cleared by ResetPostLoginProcessing.
        /// </summary>
        private IPostLoginContainer _postLoginContainer;
        #endregion

        #region Constructor

        /// <summary>
        /// Public entry point. It captures the scheduler of the calling thread's synchronization
        /// context, so it must run where one exists, such as the UI thread; otherwise
        /// TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException. It
        /// supplies a new report factory wrapper and a new communication exception handler. The
        /// authenticator, file system, local library helper and super utility are left to their
        /// defaults.
        /// </summary>
        public CSMDIParentController(IUIViewPresenter uiViewPresenter, IMessageBoxAlert messageBoxAlert, 
            CSMDIParentViewModel viewModel, CompanyFileActivationCheckerFactory activationCheckerFactory, 
            IUIApplication uiApplication, IOnlineCompanyFileHelper onlineCompanyFileHelper = null, 
            ILibraryPathHelper libraryPathHelper = null, 
            IAutoUpdatedVersionProvider autoUpdatedVersionProvider = null)
            : this(uiViewPresenter, messageBoxAlert, viewModel, activationCheckerFactory, uiApplication, TaskScheduler.FromCurrentSynchronizationContext(), null, new ReportFactoryWrapper(), onlineCompanyFileHelper, new CommunicationExceptionHandler(), null, null, libraryPathHelper, null, autoUpdatedVersionProvider)
        {
        }

        /// <summary>
        /// Main constructor. The four checked arguments are required. The activation checker
        /// factory, scheduler, authenticator and report wrapper are stored as given, even when
        /// null.
        /// </summary>
        internal CSMDIParentController(IUIViewPresenter uiViewPresenter, IMessageBoxAlert messageBoxAlert, CSMDIParentViewModel viewModel, CompanyFileActivationCheckerFactory activationCheckerFactory, IUIApplication uiApplication, TaskScheduler uiTaskScheduler, IIdamAuthenticator idamAuthenticator, IReportFactoryWrapper reportFactoryWrapper, IOnlineCompanyFileHelper onlineCompanyFileHelper = null, ICommunicationExceptionHandler communicationExceptionHandler = null, IFileSystem fileSystem = null, IMyLocalLibraryPathHelper myLocalLibraryPathHelper = null, ILibraryPathHelper libraryPathHelper = null, ILaunchMSuperUtility launchMSuperUtility = null, IAutoUpdatedVersionProvider autoUpdatedVersionProvider = null)
        {
            if (uiViewPresenter == null)
            {
                throw new ArgumentNullException("uiViewPresenter");
            }

            if (messageBoxAlert == null)
            {
                throw new ArgumentNullException("messageBoxAlert");
            }
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }
            if (uiApplication == null)
            {
                throw new ArgumentNullException("uiApplication");
            }

            _reportFactoryWrapper = reportFactoryWrapper;
            _uiViewPresenter = uiViewPresenter;
            _messageBoxAlert = messageBoxAlert;
            _viewModel = viewModel;
            _activationCheckerFactory = activationCheckerFactory;
            _uiApplication = uiApplication;
            _uiTaskScheduler = uiTaskScheduler;
            // Only the online file helper and the file system get fallback instances here. The
            // library path helper gets its fallback below, after the event subscriptions.
            _onlineCompanyFileHelper = onlineCompanyFileHelper ?? new OnlineCompanyFileHelper();
            _communicationExceptionHandler = communicationExceptionHandler;
            _fileSystem = fileSystem ?? new FileSystem();
            _myLocalLibraryPathHelper = myLocalLibraryPathHelper;

            // These subscriptions keep the view model in step with cloud sign-in, the active file
            // and diagnostic mode. They are attached once for each controller.
            _uiApplication.CloudLoginStatusChanged += Application_CloudLoginStatusChanged;
            _uiViewPresenter.ActiveCompanyFileChanged += _uiViewPresenter_ActiveCompanyFileChanged;
            // Hooks the file that is active at construction time, if there is one, and computes
            // the serial number flag for it.
            AttachCompanyFileEventHandlers();

            SetupViewModelProperties();
            _uiApplication.DiagnosticModeChanged += _uiApplication_DiagnosticModeChanged;
            _libraryPathHelper = libraryPathHelper ?? new LibraryPathHelper();
            _launchMSuperUtility = launchMSuperUtility;
            _idamAuthenticator = idamAuthenticator;
            SubscribeToAuthenticateEvents();
            _autoUpdatedVersionProvider = autoUpdatedVersionProvider;
        }
        /// <summary>
        /// Lightweight constructor that sets only the backup helper and the presenter. Every other
        /// field stays null, and no events are subscribed.
        /// </summary>
        public CSMDIParentController(IOnlineBackupRestoreHelper onlineBackupRestoreHelper, IUIViewPresenter uiViewPresenter)
        {
            _onlineBackupRestoreHelper = onlineBackupRestoreHelper;
            _uiViewPresenter = uiViewPresenter;
        }
        #endregion

        /// <summary>
        /// Registers on the shared event publisher. A login event writes the user name into the
        /// status bar, and a logout event clears it. A forced company logout is forwarded to the
        /// presenter together with the file to open next, which may be null.
        /// </summary>
        private void SubscribeToAuthenticateEvents()
        {
            UIContext.EventPublisher.GetEvent<ILogInEvent>().Subscribe(publishEvent =>
            {
                if (publishEvent != null && _viewModel != null)
                {
                    _viewModel.StatusBarSignedInText = $"Signed in as {publishEvent.Username}";
                }
            });
            UIContext.EventPublisher.GetEvent<ILogOutEvent>().Subscribe(publishEvent =>
            {
                if (_viewModel != null)
                {
                    _viewModel.StatusBarSignedInText = string.Empty;
                }
            });
            UIContext.EventPublisher.GetEvent<IForceCompanyLogoutEvent>().Subscribe(publishEvent =>
            {
                _uiViewPresenter?.InvokeForceCompanyLogout(publishEvent?.CompanyFileToOpen);
            });
        }

        /// <summary>
        /// Mirrors the application's diagnostic flag into the view model, so bound UI can react to
        /// it.
        /// </summary>
        private void _uiApplication_DiagnosticModeChanged(object sender, bool state)
        {
            _viewModel.DiagnosticMode = state;
        }

        /// <summary>
        /// Runs when the presenter switches files. Detaching before attaching means the active file
        /// carries exactly one copy of each handler. The serial number flag is then recomputed for
        /// that file.
        /// </summary>
        private void _uiViewPresenter_ActiveCompanyFileChanged(object sender, EventArgs e)
        {
            ClearEventHandlers();
            AttachCompanyFileEventHandlers();
            SetupViewModelProperties();
        }

        /// <summary>
        /// Subscribes the closing, closed and fault handlers on the current active file. With no
        /// active file it does nothing.
        /// </summary>
        private void AttachCompanyFileEventHandlers()
        {
            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            if (activeCompanyFile == null) { return; }

            activeCompanyFile.Closing += ActiveCompanyFileClosing;
            activeCompanyFile.Closed += ActiveCompanyFileClosed;
            activeCompanyFile.OnContextDecoratorFault += context_OnDecoratorFault;
        }

        private void ClearEventHandlers()
        {
            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            if (activeCompanyFile == null) { return; }

            activeCompanyFile.Closing -= ActiveCompanyFileClosing;
            activeCompanyFile.Closed -= ActiveCompanyFileClosed;
            activeCompanyFile.OnContextDecoratorFault -= context_OnDecoratorFault;
        }

        private void Application_CloudLoginStatusChanged(object sender, EventArgs e)
        {
            _viewModel.LoggedIntoCloud = _uiApplication.LoggedIntoCloud;
        }

        /// <summary>
        /// Every context created here routes decorator faults to context_OnDecoratorFault. The
        /// caller owns the returned context, and most callers wrap it in using. A null context from
        /// the presenter becomes InvalidOperationException.
        /// </summary>
        public IUIContext GetNewMdiParentContext()
        {
            IUIContext context = _uiViewPresenter.GetNewContext(UIViewType.CSMDIParent);
            if (context == null)
            {
                throw new InvalidOperationException("Cannot create UI context");
            }
            context.OnDecoratorFault += context_OnDecoratorFault;
            return context;
        }

        /// <summary>
        /// Decides how a failed service call continues. During a forced logout it aborts without a
        /// prompt. Otherwise the access-interrupted helper gets the first chance, and if it handles
        /// the fault nothing more happens. Timeouts and communication failures show a Retry/Cancel
        /// prompt: Retry maps to Retry, and any other answer maps to Abort. Every other exception
        /// is left to the default action without a prompt.
        /// </summary>
        private void context_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            //Do not prompt when doing forced-logout, just abort the log-out
            if (_uiViewPresenter.IsForcedCompanyLogout)
            {
                e.ContinuationAction = DecoratorFaultContinuationAction.Abort;
                return;
            }

            var accessInterruptedExceptionHelper = new AccessInterruptedExceptionHelper(_uiViewPresenter, ((IUIContext)sender).Version, _messageBoxAlert);
            accessInterruptedExceptionHelper.HandleException(e);
            if (accessInterruptedExceptionHelper.IsHandled)
            {
                return;
            }

            string messageText;
            if (e.Exception is TimeoutException)
            {
                messageText = Languages.OnDecoratorFault_TimeOutException_PromptRetry;
            }
            else if (e.Exception is CommunicationException)
            {
                messageText = Languages.OnDecoratorFault_ServiceCallFailed;
            }
            else
            {
                //Do not prompt, just let the decorator fault continue to be raised
                e.ContinuationAction = DecoratorFaultContinuationAction.Default;
                return;
            }
            DialogResult dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Error, messageText, MessageBoxAlertButtons.RetryCancel);
            e.ContinuationAction = dialogResult == DialogResult.Retry ? DecoratorFaultContinuationAction.Retry : DecoratorFaultContinuationAction.Abort;
        }

        /// <summary>
        /// Post-login contexts abort every decorator fault without prompting, unlike the MDI
        /// contexts above.
        /// </summary>
        public IPostLoginContext GetNewPostLoginContext()
        {
            var context = _uiViewPresenter.GetNewContext(UIViewType.PostLoginContext) as IPostLoginContext;
            if (context == null)
            {
                throw new InvalidOperationException("Cannot create UI context");
            }
            context.OnDecoratorFault += context_IgnoreOnDecoratorFault;
            return context;
        }

        private void context_IgnoreOnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            e.ContinuationAction = DecoratorFaultContinuationAction.Abort;
        }

        public bool NeedToDoBackup(IUICompanyFile companyFile)
        {
            return false;
        }

        #region ActivateCheck
        /// <summary>
        /// Checks if the company file has been activated, and returns status depending on whether the user has chosen to activate now/later/never. 
        /// </summary>
        /// <returns>Returns true if company file is activated and ready to use, false if activation was only postponed and therefore company file cannot be used yet.</returns>
        public bool CheckCompanyFileActivation()
        {
            // Builds an activation checker from the current licence, presenter, display name, a
            // licence service and the company preferences. A false Check result returns false and
            // leaves the licence as it was. On success the active file's licence is refreshed, so
            // later reads see the activated state.
            using (IUIContext context = GetNewMdiParentContext())
            {
                var activationChecker = _activationCheckerFactory(_viewModel.CompanyFile.Licence, _uiViewPresenter, _messageBoxAlert,
                _viewModel.CompanyFileDisplayName, context.CreateService<ILicenceService>(false), context.CompanyPreferences);
                if (!activationChecker.Check())
                {
                    return false;
                }

                _uiViewPresenter.ActiveCompanyFile.RefreshLicence();

                return true;
            }
        }

        /// <summary>
        /// Shows a migration announcement when the company property named by V19Migration exists
        /// and is true. Any exception is logged as a warning and swallowed, so a failure here never
        /// stops the caller.
        /// </summary>
        public void MaybeShowV19ActivateMessage()
        {
            try
            {
                // Returns quietly when no file or no application is attached, before any service
                // is created.
                if (_viewModel.CompanyFile == null || _viewModel.CompanyFile.Application == null)
                {
                    return;
                }
                ICompanyPropertyService compPropertyService = _viewModel.CompanyFile.Application.CreateService<ICompanyPropertyService>(_viewModel.CompanyFile);
                var compProperty = compPropertyService.GetPropertyByName(V19Migration) as ICompanyPropertyBool;
                if (compProperty != null && compProperty.Value != false)
                {
                    InProductMessaging inProductMessaging = new InProductMessaging(GetNewMdiParentContext());
                    inProductMessaging.AnnounceMigration(compPropertyService, compProperty);
                }
            }
            catch (Exception ex)
            {
                _logger.WarningException($"Company File: v19 migration announcement failed. ExceptionType={ex.GetType().Name}", ex);
            }
        }

        /// <summary>
        /// Display activation wizard which will perform the following functions:
        /// Online Activation + Activate later options for 1 / 7 trial days remaining for company file.
        /// Online Activation and Force Activation options for expired company files.
        /// Offline Paper Activation option.
        /// Individual and Multi-User Datafile Activation.
        /// </summary>
        public void ShowActivationWizard()
        {
            // A licence with no time left, zero or negative, forces activation, while any
            // remaining time lets the user postpone. The chosen option and the licence are passed
            // to the view as its two arguments.
            ActivateLaterOptions presenterOptions = _viewModel.CompanyFile.Licence.TimeRemaining <= TimeSpan.Zero
                                                     ? ActivateLaterOptions.Force
                                                     : ActivateLaterOptions.Postpone;
            
            var info = new EntityInfo(null, null, EditMode.None, new[] { (object)presenterOptions, _viewModel.CompanyFile.Licence });

            object result = _uiViewPresenter.ShowUIViewDialog(UIViewType.UserActivation, info);

            // A dialog closed without a result counts as No, which leaves the licence untouched.
            var activationResult = result == null ? ActivationOptions.No : (ActivationOptions)result;

            // Only these three outcomes change the licence, so only they refresh it. They also
            // re-evaluate the upload menu, which depends on IsActivated, and close any open report
            // windows.
            if ((activationResult == ActivationOptions.Yes) || (activationResult == ActivationOptions.ContinueEval) || (activationResult == ActivationOptions.OfflineActivation))
            {
                _viewModel.CompanyFile.RefreshLicence();
                UpdateUploadCompanyFileMenu();
                _reportFactoryWrapper.CloseWindows();
            }
        }

        /// <summary>
        /// Opens the change serial number dialog only when
        /// CanChangeSerialNumberIfRegisteredForSuper allows it. Otherwise it shows a warning, hides
        /// the menu option by clearing IsChangeSerialNumberAvailable, and reports Cancel. A null
        /// dialog result also maps to Cancel.
        /// </summary>
        public ChangeSerialNumberReturnStatus ShowChangeSerialNumber()
        {
            if (CanChangeSerialNumberIfRegisteredForSuper())
            {
                var info = new EntityInfo(null, null, EditMode.None, Array.Empty<object>());

                var dialogResult = _uiViewPresenter.ShowUIViewDialog(UIViewType.ChangeSerialNumber,info);

                return dialogResult == null ? ChangeSerialNumberReturnStatus.Cancel
                    : (ChangeSerialNumberReturnStatus)dialogResult;
            }

            _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.ChangeSerialNumber_RegisteredForPaySuper,
                Languages.ChangeSerialNumber_SynFile_Title);
            _viewModel.IsChangeSerialNumberAvailable = false;
            return ChangeSerialNumberReturnStatus.Cancel;
        }

        /// <summary>
        /// Returns true when the licence has no payroll. With payroll it returns true only when the
        /// super registration status equals NoRegisteredService.
        /// </summary>
        private bool CanChangeSerialNumberIfRegisteredForSuper()
        {
            bool isRegisteredForSuperService = true;
            using (IUIContext uiContext = GetNewMdiParentContext())
            {
                if (uiContext.CompanyLicence.ProductProfile.HasPayroll)
                {
                    isRegisteredForSuperService =
                        MSuperUtility.GetSuperRegistrationStatus() ==
                        LiveSuperServiceRegisterStatus.NoRegisteredService;
                }
            }

            return isRegisteredForSuperService;
        }

        /// <summary>
        /// Display confirm wizard which will perform the following functions:
        /// Online Confirmation + Confirm later options for 1 / 7 trial days remaining for company file.
        /// Online Confirmation and Force Confirmation options for expired company files.
        /// Offline Paper Confirmation option.
        /// Confirm datafile.
        /// </summary>
        public void ShowConfirmationWizard()
        {
            // Makes the same choice as ShowActivationWizard: an expired licence forces
            // confirmation, and any other may postpone. Unlike activation, report windows are not
            // closed afterwards.
            ConfirmLaterOptions presenterOptions = _viewModel.CompanyFile.Licence.TimeRemaining <= TimeSpan.Zero
                                                    ? ConfirmLaterOptions.Force
                                                    : ConfirmLaterOptions.Postpone;
            var info = new EntityInfo(null, null, EditMode.None, new[] { (object)presenterOptions, _viewModel.CompanyFile.Licence });
            var result = _uiViewPresenter.ShowUIViewDialog(UIViewType.UserConfirmation, info);

            var confirmationResult = result == null ? ConfirmationOptions.No : (ConfirmationOptions)result;
            // Only a confirmed, evaluation-continue or offline outcome refreshes the licence and
            // the menu state.
            if ((confirmationResult == ConfirmationOptions.Yes) || (confirmationResult == ConfirmationOptions.ContinueEval)
                || (confirmationResult == ConfirmationOptions.OfflineActivation))
            {
                _viewModel.CompanyFile.RefreshLicence();
                UpdateUploadCompanyFileMenu();
            }
        }
        #endregion

        #region Upload Company File Menu
        /// <summary>
        /// Recomputes the upload menu from the open file. It is visible only for an online-capable
        /// product and a non-sample, non-online file reached through a local server or local
        /// access. It is enabled when, in addition, the licence is activated and writable. With no
        /// open file the menu is hidden, and the enabled flag keeps its previous value.
        /// </summary>
        public void UpdateUploadCompanyFileMenu()
        {
            _viewModel.UploadCompanyFileMenuVisible =
                _viewModel.CompanyFile != null
                    && _uiApplication.IsOnlineProduct
                    && !_viewModel.CompanyFile.Licence.IsSampleFile
                    && !_viewModel.CompanyFile.IsOnlineFile
                    && (_viewModel.CompanyFile.IsConnectionToLocalServer || _viewModel.CompanyFile.IsLocalFileAccess);

            if (_viewModel.CompanyFile != null)
            {
                _viewModel.UploadCompanyFileMenuEnabled =
                    _viewModel.UploadCompanyFileMenuVisible
                    && _viewModel.CompanyFile.Licence.IsActivated
                    && !_viewModel.CompanyFile.Licence.IsReadOnly;
            }
        }

        /// <summary>
        /// Initiates Company File Upload to the cloud
        /// </summary>
        /// <returns>The Online CompanyFileInformation</returns>
        public CompanyFileInformation InitiateCompanyFileUpload()
        {
            // Resets both result flags first, so callers never see values from a previous attempt.
            // The flow is: sign in, validate with the collaboration service, confirm with the
            // user, then run the upload dialog. Any failure or cancel returns null.
            IsUploadFileFailed = false;
            ChangeSerialNumber = false;

            // if we cannot login into the cloud
            if (LogIntoCloud() == false)
            {
                return null;
            }

            // gather the various pieces of data we need to create CC file 
            NewCloudCompanyFileSettings validationSettings = GetCompanyFileSettingsForValidation();
            // Validation runs before the user is asked anything, so a file the service would
            // refuse never reaches the confirmation prompt. The exception processor shows the
            // reason, and its result says whether a serial number change is needed.
            try
            {
                _uiApplication
                    .CreateCollabService<ICloudFileClientService>()
                    .ValidateCompanyFileCanBeCreated(validationSettings);
            }
            catch (Exception ex)
            {
                ChangeSerialNumber = CreateOnlineCompanyFileExceptionsProcessor.Process(
                             ex,
                             "Failed to validate company file",
                             _uiViewPresenter.ProductProfile.ComplianceRegion,
                             _messageBoxAlert,
                             false,
                             new ValnevikPortalSettingsHelper(),
                             validationSettings.SerialNumber,
                             _uiViewPresenter.ActiveCompanyFile,
                             false);

                return null;
            }
            // Cancelling the confirmation stops here, with both flags still false.
            if (_messageBoxAlert.Show(
                        MessageBoxAlertType.Error,
                        Languages.MDIParentForm_InitiateFileUpload,
                        Languages.MDIParentForm_InitiateFileUpload_Title,
                        MessageBoxAlertButtons.OKCancel,
                        Languages.MessageBoxAlert_UploadNow,
                        null,
                        Languages.MessageBoxAlert_Cancel) == DialogResult.Cancel)
            {
                return null;
            }

            // The dialog receives the active file itself. It returns display info for the created
            // cloud file, or null when the upload did not finish.
            var entityInfo = new EntityInfo(typeof(IUICompanyFile), null, _uiViewPresenter.ActiveCompanyFile);

            var displayInfo =
                (CloudFileDisplayInfo)_uiViewPresenter.ShowUIViewDialog(UIViewType.UploadFileToCloud, entityInfo);

            CompanyFileInformation companyFileInformation = null;

            if (displayInfo == null)
            {
                IsUploadFileFailed = true;
            }
            else
            {
                companyFileInformation = FindOnlineFilesController.GetCompanyFileInformation(displayInfo);
            }

            return companyFileInformation;
        }

        /// <summary>
        /// Initiates Company File Upload to the cloud based on an INC local file not open
        /// </summary>
        /// <param name="myoxFileAbsolutePath"></param>
        /// <returns>The Online CompanyFileInformation</returns>
        public CompanyFileInformation UploadOfflineCompanyFile(string myoxFileAbsolutePath)
        {
            // Uploads a local file that is not open. The file is opened only for validation and
            // the dialog. The finally block releases it on every path after it was obtained,
            // including early returns and exceptions. Returns null on any failure or cancel.
            _logger.Information("Company File: upload offline company file started.");
            IsUploadFileFailed = false;
            ChangeSerialNumber = false;

            if (LogIntoCloud() == false)
            {
                _logger.Information("Company File: upload offline company file aborted. Reason=CloudLoginFailed");
                return null;
            }

            IUICompanyFile offlineCompanyFile =
                UploadOfflineFileUtilities.GetOfflineCompanyFile(myoxFileAbsolutePath, _uiViewPresenter);

            // Returns before the try block, so nothing has to be released when the file could not
            // be opened.
            if (offlineCompanyFile == null)
            {
                _logger.Error("Failed to get offline company file for validating file Upload.");
                return null;
            }

            NewCloudCompanyFileSettings validationSettings = null;

            try
            {
                // Settings come from company record 1 and the licence of the offline file, not
                // from the active file.
                validationSettings = GetOfflineCompanyFileSettingsForValidation(offlineCompanyFile);

                if (validationSettings == null)
                {
                    _logger.Error("Failed to get offline company file settings for validating file Upload.");
                    return null;
                }

                ICloudFileClientService collabService = offlineCompanyFile.Application.CreateCollabService<ICloudFileClientService>();

                if (collabService == null)
                {
                    _logger.Error("Failed to create collaboration service for validating file Upload.");
                    return null;
                }

                try
                {
                    collabService.ValidateCompanyFileCanBeCreated(validationSettings);
                    _logger.Information("Company File: upload offline company file creation validation succeeded.");
                }
                catch (Exception ex)
                {
                    // Unlike InitiateCompanyFileUpload, this path does not keep the processor's
                    // result, so ChangeSerialNumber stays false here.
                    _logger.ErrorException($"Company File: upload offline company file creation validation failed. ExceptionType={ex.GetType().Name}", ex);

                    CreateOnlineCompanyFileExceptionsProcessor.Process(
                        ex,
                        "The Offline Company file failed Upload validation.",
                        offlineCompanyFile.ProductProfile.ComplianceRegion,
                        _messageBoxAlert,
                        false,
                        new ValnevikPortalSettingsHelper(),
                        validationSettings?.SerialNumber,
                        offlineCompanyFile,
                        true);

                    return null;
                }

                CloudFileDisplayInfo displayInfo = null;
                try
                {
                    // Account For Offline companies upgrading to INC schema 24
                    var schemaMajorVersion = DatabaseSchemaVersion.Current;
                    try
                    {
                        // Combines the file's own major schema version with the client's minor
                        // schema version. For example, a file reporting schema 23 opened by a
                        // client at 24.5 is passed as 23.5. Any failure reading the version ends
                        // the upload with null.
                        schemaMajorVersion = new Version(
                            GetCompanyFileVersion(myoxFileAbsolutePath).SchemaVersion,
                            DatabaseSchemaVersion.Current.Minor);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException("Failed to get the schema version of the offline company file for offline upload.", ex);
                        return null;
                    }

                    Stopwatch uploadDialogTimer = Stopwatch.StartNew();
                    _logger.Information("Company File: upload local company file dialog started.");
                    // The dialog gets the file and the computed schema version together as a
                    // tuple. Its elapsed time is logged whether it succeeds or not.
                    displayInfo =
                        (CloudFileDisplayInfo)_uiViewPresenter.ShowUIViewDialog(
                            UIViewType.UploadFileToCloud,
                            new EntityInfo(typeof(Tuple<IUICompanyFile, Version>), null,
                                new Tuple<IUICompanyFile, Version>(offlineCompanyFile, schemaMajorVersion)));
                    _logger.Information(
                        "Company File: upload local company file dialog completed. Result={0}, DurationMs={1}",
                        displayInfo == null ? "CancelledOrFailed" : "Success",
                        uploadDialogTimer.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Failed to upload the offline company file.", ex);
                    return null;
                }

                // The user can cancel the upload while it is in progress;
                // returning null lets the company file loader
                // cache the offline company file
                if (displayInfo == null)
                {
                    _logger.Warning("User likely elected not to Open the uploaded company file.");
                    return null;
                }

                // Converts the new cloud file's display info into the form callers use to open it.
                return FindOnlineFilesController.GetCompanyFileInformation(displayInfo);
            }
            finally
            {
                // Release the Db3Connection and DataContext from the offline company file and dispose it
                UploadOfflineFileUtilities.ReleaseOfflineCompanyFile(offlineCompanyFile, _uiViewPresenter);
            }
        }

        #endregion

        public Task LogIntoCloudAndValidateCheckoutRevision(Action<string, string> openOnlineFileAction,
            Action validationFailedAction)
        {
            IUICompanyFile companyFile = _uiViewPresenter.ActiveCompanyFile;
            if (!LogIntoCloud() || !companyFile.IsLocalFileAccess)
            {
                return new Task(() => { });
            }

            return new Task(() => { });
        }

        /// <summary>
        /// Shows a warning with a single Close button that names the current product. The dialog
        /// result is returned unchanged.
        /// </summary>
        public DialogResult ShowConfirmCheckInIfCheckedOutDialog(string currentProductName)
        {
            var message = string.Format(Languages.LibraryBrowser_CompanyFile_CheckedOut_NeedsUpgrading_Message,
                currentProductName);
            var result = _messageBoxAlert.Show(
                                MessageBoxAlertType.Warning,
                                message,
                                Languages.LibraryBrowser_CompanyFile_CheckedOut_NeedsUpgrading_Title,
                                MessageBoxAlertButtons.OK,
                                null,
                                Languages.MessageBoxAlert_Close,
                                null,
                                null,
                                null);
            return result;
        }

        /// <summary>
        /// Only logs which kind of URI is being opened. The URI itself is returned unchanged.
        /// </summary>
        public string GetCompanyFileUriIdentification(string companyFileUriToOpen)
        {
            if (CompanyFileConstants.IsCloudFile(companyFileUriToOpen))
            {
                _logger.Debug("connecting to an online file...");
            }
            else if (CompanyFileConstants.IsNetworkModeFile(companyFileUriToOpen))
            {
                _logger.Debug("connecting to a network library file...");
            }
            else
            {
                _logger.Debug("connecting to an local file...");
            }

            return companyFileUriToOpen;
        }

        /// <summary>
        /// True only for network-mode URIs whose server is not the local library. Local and cloud
        /// URIs return false before any tokenising.
        /// </summary>
        public bool IsNetworkRemoteServer(string companyFileUri)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return false;
            }
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var _, out var _);
            return !ClientNetworkHelper.IsLocalLibrary(serverName);
        }

        /// <summary>
        /// Splits a network-mode URI into its server name and locator port and packs them into a
        /// new dynamic address instance. Any other URI yields null.
        /// </summary>
        public IServerAddressInfomation GetServerLocatorInformation(string companyFileUri)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return null;
            }
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var locatorPortNo, out var _);

            var serverLocationInfo = ARLiveDynamicType<IServerAddressInfomation>.NewInstance();
            serverLocationInfo.ServerName = serverName;
            serverLocationInfo.PortNumber = locatorPortNo;

            return serverLocationInfo;
        }

        /// <summary>
        /// Returns only the file name. A local path is used as it is, while a network URI is first
        /// split so that its file path part is used. For example, C:\Lib\Shop.myox gives Shop.myox.
        /// </summary>
        public string GetCompanyFileDisplayName(string companyFileUri)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return Path.GetFileName(companyFileUri);
            }
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var _, out var _, out var fileName);
            return Path.GetFileName(fileName);
        }

        /// <summary>
        /// Asks the server locator for its installed server versions. Any failure is rethrown as
        /// UnableToConnectToServerLocatorService with the original as the inner exception. This
        /// includes a non-network URI, whose locator info is null.
        /// </summary>
        public IEnumerable<Version> GetInstalledServersVersions(string companyFileUri)
        {
            try
            {
                var serverInfo = GetServerLocatorInformation(companyFileUri);
                using (var context = GetNewMdiParentContext())
                {
                    return context.GetInstalledServersVersions(serverInfo.ServerName, serverInfo.PortNumber);
                }
            }
            catch (Exception ex)
            {
                throw new HuxleyApplicationException(ExceptionCodes.UnableToConnectToServerLocatorService, ex);
            }
        }

        /// <summary>
        /// Dispatches on the URI kind in a fixed order: cloud, then network, then local. The serial
        /// number, product code, region and logged-on user lookups below use the same order.
        /// </summary>
        public bool IsFileReadOnly(string companyFileUri)
        {
            if (CompanyFileConstants.IsCloudFile(companyFileUri))
            {
                return IsCloudCompanyFileReadOnly(companyFileUri);
            }
            if (CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return IsNetworkCompanyFileReadOnly(companyFileUri);
            }
            return IsLocalCompanyFileReadOnly(companyFileUri);
        }

        private bool IsCloudCompanyFileReadOnly(string companyFileUri)
        {
            return GetCloudFileDisplayInfo(companyFileUri).IsReadOnly;
        }

        /// <summary>
        /// Reads the file attributes directly. Any failure, such as a missing file or denied
        /// access, is logged and reported as FileNotFound.
        /// </summary>
        private bool IsLocalCompanyFileReadOnly(string companyFileUri)
        {
            try
            {
                var fileAttributes = File.GetAttributes(companyFileUri);
                return fileAttributes.HasFlag(FileAttributes.ReadOnly);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: read-only check failed for local file. ExceptionType={ex.GetType().Name}", ex);
                throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
            }
        }

        /// <summary>
        /// Rejects a URI whose tokenised server name or path is missing, or whose port is zero,
        /// before asking the library server for the read-only attribute.
        /// </summary>
        private bool IsNetworkCompanyFileReadOnly(string companyFileUri)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var locatorPortNo,
                out var filePath);
            if (serverName == null || locatorPortNo == 0 || filePath == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings, "Invalid Server Library settings");
            }

            return CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.GetFileReadOnlyAttribute(filePath));
        }

        public string GetCompanyFileSerialNumber(string companyFileUrl)
        {
            if (CompanyFileConstants.IsCloudFile(companyFileUrl))
            {
                return GetCloudCompanyFileSerialNumber(companyFileUrl);
            }

            if (CompanyFileConstants.IsNetworkModeFile(companyFileUrl))
            {
                return GetNetworkCompanyFileSerialNumber(companyFileUrl);
            }

            return GetLocalCompanyFileSerialNumber(companyFileUrl);
        }

        private string GetCloudCompanyFileSerialNumber(string companyFileUrl)
        {
            return GetCloudFileDisplayInfo(companyFileUrl).SerialNumber;
        }

        /// <summary>
        /// Fetches the metadata XML from the library server, turns it into a dictionary and reads
        /// the serial number from it. A missing entry gives an empty string.
        /// </summary>
        private string GetNetworkCompanyFileSerialNumber(string companyFileUrl)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUrl, out var serverName, out var locatorPortNo,
                out var filePath);
            if (serverName == null || locatorPortNo == 0 || filePath == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings,
                    "Invalid Server Library settings");
            }

            var metaData = CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.GetCompanyFileVersionMetaData(filePath));
            var metaDataDictionary = XmlHelper.DeserializeDictionaryFromXmlString(metaData);
            return GetFieldValueFromFileVersionMetaData(metaDataDictionary, SerialNumberName);
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the key is absent. The Enum.Parse
        /// callers below then throw ArgumentException for that empty value.
        /// </summary>
        private string GetFieldValueFromFileVersionMetaData(IDictionary<string, string> dictionaryMetaData, string fieldName)
        {
            if (!dictionaryMetaData.ContainsKey(fieldName))
            {
                return string.Empty;
            }
            return dictionaryMetaData[fieldName];
        }

        private string GetLocalCompanyFileSerialNumber(string companyFileUrl)
        {
            IDictionary<string, string> metaData = GetLocalCompanyFileMetaData(companyFileUrl);
            return GetFieldValueFromFileVersionMetaData(metaData, SerialNumberName);
        }

        public ProductCode GetCompanyFileProductCode(string companyFileUri)
        {
            if (CompanyFileConstants.IsCloudFile(companyFileUri))
            {
                return GetCloudCompanyFileProductCode(companyFileUri);
            }

            if (CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return  GetNetworkCompanyFileProductCode(companyFileUri);
            }

            return GetLocalCompanyFileProductCode(companyFileUri);
        }

        public ComplianceRegion GetCompanyFileComplianceRegion(string companyFileUri)
        {
            if (CompanyFileConstants.IsCloudFile(companyFileUri))
            {
                return GetCloudCompanyFileComplianceRegion(companyFileUri);
            }

            if (CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return GetNetworkCompanyFileComplianceRegion(companyFileUri);
            }

            return GetLocalCompanyFileComplianceRegion(companyFileUri);
        }

        /// <summary>
        /// A null region code from the cloud maps to Unknown. A present code is cast straight to
        /// the enum.
        /// </summary>
        private ComplianceRegion GetCloudCompanyFileComplianceRegion(string companyFileUri)
        {
            var code = GetCloudFileDisplayInfo(companyFileUri).RegionCode;
            if (code != null)
            {
                return (ComplianceRegion) code;
            }
            return ComplianceRegion.Unknown;
        }

        /// <summary>
        /// ProductLevel is cast directly to ProductCode, so the cloud value must use the same
        /// numbering as the enum.
        /// </summary>
        private ProductCode GetCloudCompanyFileProductCode(string companyFileUri)
        {
            return (ProductCode) GetCloudFileDisplayInfo(companyFileUri).ProductLevel;
        }

        /// <summary>
        /// Parses the region name from the server metadata with Enum.Parse. This overload is
        /// case-sensitive and throws for a missing or unknown name.
        /// </summary>
        private ComplianceRegion GetNetworkCompanyFileComplianceRegion(string companyFileUri)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var locatorPortNo,
                out var filePath);
            if (serverName == null || locatorPortNo == 0 || filePath == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings, "Invalid Server Library settings");
            }
            var metaData = CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.GetCompanyFileVersionMetaData(filePath));
            var metaDataDictionary = XmlHelper.DeserializeDictionaryFromXmlString(metaData);
            var region = GetFieldValueFromFileVersionMetaData(metaDataDictionary, ComplianceRegionName);
            return (ComplianceRegion)Enum.Parse(typeof(ComplianceRegion), region);
        }

        private ProductCode GetNetworkCompanyFileProductCode(string companyFileUri)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var locatorPortNo, out var filePath);
            if (serverName == null || locatorPortNo == 0 || filePath == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings, "Invalid Server Library settings");
            }
            var metaData = CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.GetCompanyFileVersionMetaData(filePath));
            var metaDataDictionary = XmlHelper.DeserializeDictionaryFromXmlString(metaData);
            var productCode = GetFieldValueFromFileVersionMetaData(metaDataDictionary, ProductCodeName);
            return (ProductCode)Enum.Parse(typeof(ProductCode), productCode);
        }

        /// <summary>
        /// Local counterpart of the network lookup. It reads the same metadata fields from the file
        /// itself.
        /// </summary>
        private ComplianceRegion GetLocalCompanyFileComplianceRegion(string companyFileUri)
        {
            var metaDataDictionary = GetLocalCompanyFileMetaData(companyFileUri);
            var region = GetFieldValueFromFileVersionMetaData(metaDataDictionary, ComplianceRegionName);
            return (ComplianceRegion)Enum.Parse(typeof(ComplianceRegion), region);
        }

        private ProductCode GetLocalCompanyFileProductCode(string companyFileUri)
        {
            var metaDataDictionary = GetLocalCompanyFileMetaData(companyFileUri);
            var region = GetFieldValueFromFileVersionMetaData(metaDataDictionary, ProductCodeName);
            return (ProductCode)Enum.Parse(typeof(ProductCode), region);
        }

        /// <summary>
        /// Decides whether a live checkout may be undone. If this machine holds the same revision
        /// as the service, or another user holds the checkout, answering Yes to the warning returns
        /// true. If nobody holds it online, a notice is shown. A local checkout then still returns
        /// true. Otherwise the file is closed without a backup check, the cancel callback runs, and
        /// the result is false.
        /// </summary>
        private bool ValidateWithUserCheckoutState(Action cancelOpenLiveFileAction,
            CheckOutDetails onlineCheckOutDetails, int localCheckedOutRevision, bool isCheckedOutLocally)
        {
            if (isCheckedOutLocally && localCheckedOutRevision == onlineCheckOutDetails.CheckOutRevision)
            {
                if (_messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_UndoCheckoutWarning,
                    Languages.CSMDIParent_UndoCheckoutWarningTitle, MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                {
                    return true;
                }
            }
            else if (onlineCheckOutDetails.IsCheckedOut)
            {
                if (_messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_UndoCheckoutWarningOtherUser,
                    Languages.CSMDIParent_UndoCheckoutWarningOtherUserTitle, MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                {
                    return true;
                }
            }
            else
            {
                _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_UndoCheckoutUndoneByOtherUser,
                    Languages.CSMDIParent_UndoCheckoutWarningTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
                if (isCheckedOutLocally)
                {
                    return true;
                }

                CloseCompanyFile(false);
                // call the cancelOpenLive action
                cancelOpenLiveFileAction();
            }

            return false;
        }

        /// <summary>
        /// Be able the get a suitable NewCloudCompanyFileSettings for the offline company file 
        /// </summary>
        /// <param name="companyFile"></param>
        /// <returns></returns>
        private NewCloudCompanyFileSettings GetOfflineCompanyFileSettingsForValidation(IUICompanyFile companyFile)
        {
            // Builds validation settings for a file that is not the active one. Each lookup that
            // yields null makes the whole result null after logging. The lookups are the service,
            // company record 1, the licence and its product profile.
            ICompanyService companyService = companyFile.CreateService<ICompanyService>();

            if (companyService == null)
            {
                _logger.Error("Failed to create company service for validating offline company file Upload.");
                return null;
            }

            ICompany company = companyService?.GetCompanyById(1);

            if (company == null)
            {
                _logger.Error("Failed to get company record for validating offline company file Upload.");
                return null;
            }

            string companyName = company.CompanyName;

            IUICompanyFileLicence companyFileLicense = companyFile.Licence;

            if (companyFileLicense == null)
            {
                _logger.Error("Failed to get licence for validating offline company file Upload.");
                return null;
            }

            if (companyFileLicense.ProductProfile == null)
            {
                _logger.Error("Failed to get product profile from licence for validating offline company file Upload.");
                return null;
            }

            return new NewCloudCompanyFileSettings
            {
                SerialNumber = companyFileLicense.SerialNumber,
                ProductCode = (int)companyFileLicense.ProductProfile.ProductCode,
                CompanyName = companyName,
                CloudFileDisplayName = companyFile.GetCloudFileDisplayName(),
                CompanyFileId = companyFileLicense.DataFileId
            };
        }

        /// <summary>
        /// Uses the active file's cached company when there is one. Otherwise it reads the company
        /// name through a short-lived context.
        /// </summary>
        private NewCloudCompanyFileSettings GetCompanyFileSettingsForValidation()
        {
            IUICompanyFile companyFile = _uiViewPresenter.ActiveCompanyFile;
            IUICompanyFileLicence licence = companyFile.Licence;

            string companyName;
            if (companyFile.Company == null)
            {
                using (IUIContext context = GetNewMdiParentContext())
                {
                    companyName = context.Company.CompanyName;
                }
            }
            else
            {
                companyName = companyFile.Company.CompanyName;
            }


            return new NewCloudCompanyFileSettings
            {
                SerialNumber = licence.SerialNumber,
                ProductCode = (int)licence.ProductProfile.ProductCode,
                CompanyName = companyName,
                CloudFileDisplayName = companyFile.GetCloudFileDisplayName(),
                CompanyFileId = licence.DataFileId
            };
        }

        /// <summary>
        /// False when no file is open; otherwise the value of the licence's tutorial flag.
        /// </summary>
        public bool IsTutorialFile()
        {
            if (_viewModel.CompanyFile == null)
            {
                return false;
            }
            return _viewModel.CompanyFile.Licence.IsTutorialFile;
        }
        
        /// <summary>
        /// Builds a version record from cloud display info, and returns null for null input. A
        /// version of TBA stands for one major release behind the given one: versionMajor 2024 and
        /// versionMinor 2 give 2023.2.0.0. A missing region becomes Unknown. A parse failure is
        /// logged and reported as InvalidCompanyFileVersionMetaData.
        /// </summary>
        public CompanyFileVersion GetCloudFileVersion(CloudFileDisplayInfo cloudFileInfo, int versionMajor, int versionMinor)
        {
            if(cloudFileInfo == null) { return null; }

            try
            {
                var fileVersion = new Version(cloudFileInfo.Version.Equals("TBA") ? 
                    $"{versionMajor - 1}.{versionMinor}.0.0"
                    : cloudFileInfo.Version);

                var productProfile = new ProductProfile(
                    cloudFileInfo.RegionCode.HasValue ? (ComplianceRegion)cloudFileInfo.RegionCode.Value : ComplianceRegion.Unknown,
                    (ProductCode)cloudFileInfo.ProductLevel, false);

                return new CompanyFileVersion(fileVersion.Major, fileVersion.Minor, productProfile, cloudFileInfo.SchemaVersionMajor, 0);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: cloud file version conversion failed. ExceptionType={ex.GetType().Name}", ex);
                throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileVersionMetaData);
            }
        }

        /// <summary>
        /// Allowed only when a file is open and the view model permits product level changes. An
        /// online file is bound by the same flag.
        /// </summary>
        public bool IsChangeProductLevelAllowed()
        {
            if (!_viewModel.HasOpenCompanyFile)
            {
                return false;
            }
            if (_viewModel.CompanyFile.IsOnlineFile && !_viewModel.AllowChangeProductLevel)
            {
                return false;
            }
            if (!_viewModel.AllowChangeProductLevel)
            {
                return false;
            }

            return true;
        }

        private void SetupViewModelProperties()
        {
            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            if (activeCompanyFile == null) { return; }

            SetupIsChangeSerialNumberAvailable(activeCompanyFile);
        }

        /// <summary>
        /// Starts from false and turns the option on only when every condition holds. The
        /// conditions are: an activated licence, a file that is not online, a user in the
        /// Accounting role, a file that is neither sample nor tutorial, a serial number present, no
        /// bank feeds set up, and a passing super registration check. Each failed step returns
        /// early, and the service-backed checks run last.
        /// </summary>
        private void SetupIsChangeSerialNumberAvailable(IUICompanyFile activeCompanyFile)
        {
            _viewModel.IsChangeSerialNumberAvailable = false;

            if (!activeCompanyFile.Licence.IsActivated || activeCompanyFile.IsOnlineFile || !activeCompanyFile.IsUserInRole(SystemRoleId.Accounting))
            {
                return;
            }

            _viewModel.IsChangeSerialNumberAvailable = !activeCompanyFile.Licence.IsSampleFile &&
                                                         !activeCompanyFile.Licence.IsTutorialFile && !string.IsNullOrEmpty(activeCompanyFile.Licence.SerialNumber);

            if (!_viewModel.IsChangeSerialNumberAvailable)
            {
                return;
            }

            IBankFeedAccountService bankFeedAccountService = activeCompanyFile.CreateService<IBankFeedAccountService>();

            _viewModel.IsChangeSerialNumberAvailable = !bankFeedAccountService.IsBankFeedsSetup();

            if (_viewModel.IsChangeSerialNumberAvailable)
            {
                _viewModel.IsChangeSerialNumberAvailable = CanChangeSerialNumberIfRegisteredForSuper();
            }
        }

        /// <summary>
        /// Leaves paths that are not local-access paths untouched. A local path under the library
        /// root is rewritten to the local server form when every local server for the given version
        /// is running, or when the version is below 2014.0. version.ToString(2) compares only major
        /// and minor, so 2013.5 qualifies and 2014.0 does not.
        /// </summary>
        public string ConvertLocalAccessModePathToLocalNetworkModePathIfRequired(string companyFilePath,
            Version version, string separator = "*")
        {
            if(!CompanyFileConstants.IsLocalAccessModeFile(companyFilePath)) { return companyFilePath; }

            if(IsCompanyFileAssumedToBeAServerLibraryFile(companyFilePath))
            {
                // INC server is running OR Version lesser than 2014.0 
                if (AreCompleteSetOfLocalServersRunning(version) || version.ToString(2).VersionIsLessThan("2014.0"))
                {
                    companyFilePath = ConvertLocalAccessModePathToLocalNetworkModePath(companyFilePath, separator);                    
                }                
            }

            return companyFilePath;
        }

        /// <summary>
        /// Strips the library root from the path and prefixes the local server name, a colon, the
        /// locator port and the separator. With root C:\Lib, path C:\Lib\Shop\Co.myox and separator
        /// *, the result ends with the port followed by *\Shop\Co.myox.
        /// </summary>
        public string ConvertLocalAccessModePathToLocalNetworkModePath(string companyFilePath, string separator)
        {
            string libraryRoot = _libraryPathHelper.LibraryRoot;
            string libraryStringToConvert = companyFilePath.Replace(libraryRoot, null);
            companyFilePath = 
                string.Format("{0}:{1}{2}{3}", Constants.HuxleyServer_Name_Local,
                              ClientNetworkHelper.GetLocalServerLocatorPortNumber(), separator, libraryStringToConvert);
            return companyFilePath;
        }

        /// <summary>
        /// Blank and cloud URIs are never library files, and network-mode URIs always are. A local
        /// path counts only when a library root is configured and the path starts with it.
        /// </summary>
        public bool IsCompanyFileAssumedToBeAServerLibraryFile(string companyFileUri)
        {
            if(string.IsNullOrWhiteSpace(companyFileUri) 
               || CompanyFileConstants.IsCloudFile(companyFileUri)) { return false; }

            if (CompanyFileConstants.IsNetworkModeFile(companyFileUri)) { return true; }

            var libRoot = _libraryPathHelper.LibraryRoot;
            
            return ! string.IsNullOrWhiteSpace(libRoot) && companyFileUri.StartsWith(libRoot);
        }

        private static bool AreCompleteSetOfLocalServersRunning(Version version)
        {
            return ServiceStatusInfo.AreCompleteSetOfLocalServersRunning(version);
        }

        public static bool AreLocatorAndLibraryServersRunning
        {
            get { return ServiceStatusInfo.AreLocatorAndLibraryServersRunning; }
        }

        /// <summary>
        /// Rolled forward means a last rollover date is recorded. With no open file the result is
        /// false.
        /// </summary>
        public bool HasCompanyBeenRolledForward
        { 
            get { 
                var ap = GetAccountingProperties(); 
                return ap != null ? ap.LastRolloverDate != null : false; 
            }
        }

        public bool HasCompanyBeenRolledBack
        {
            get { 
                var ap = GetAccountingProperties(); 
                return ap != null ? ap.RolloverReversalDate != null : false; 
            }
        }

        /// <summary>
        /// Returns null when there is no active file. When the cached properties are missing, it
        /// refreshes that cache once and throws if they are still missing. Callers therefore get
        /// either real properties or null.
        /// </summary>
        private IAccountingProperties GetAccountingProperties()
        {
            var activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            if (activeCompanyFile == null)
            {
                return null;
            }

            if (activeCompanyFile.AccountingProperties == null)
            {
                activeCompanyFile.RefreshCache(SetType.AccountingProperty);
                if (activeCompanyFile.AccountingProperties == null)
                {
                    throw new HuxleyApplicationException(ExceptionCodes.None, "Unable to refresh Accounting Properties cache");
                }
            }

            return activeCompanyFile.AccountingProperties;
        }

        /// <summary>
        /// Fetches the post-login container and caches it until it is reset. When fetching fails,
        /// the error is logged and null is returned, and the next call tries again.
        /// </summary>
        private IPostLoginContainer GetPostLoginContainer()
        {
            if (_postLoginContainer != null)
            {
                return _postLoginContainer;
            }

            using (IPostLoginContext uiContext = GetNewPostLoginContext())
            {
                try
                {
                    _postLoginContainer = uiContext.GetContainerObject();
                } 
                catch(Exception ex) 
                {
                    _logger.ErrorException("Post Login Container Get", ex);
                }
            }

            return _postLoginContainer;
        }

        /// <summary>
        /// Opens the user access view when the container asks for role assignment. The data file
        /// guid is sent only when signed into an online file. Otherwise Guid.Empty is sent.
        /// </summary>
        public void ShowRemindAssignUserRoles()
        {
            var postLoginContainer = GetPostLoginContainer();

            if(postLoginContainer == null) { return; }

            if (postLoginContainer.PromptAssignUserRoles)
            {
                string serialNumber = _uiViewPresenter.ActiveCompanyFile.Licence.SerialNumber;
                Guid dataFileId = _viewModel.IsLoggedIntoOnlineCompanyFile ? _uiViewPresenter.ActiveCompanyFile.GetDataFileGuid() : Guid.Empty;
                var info = new EntityInfo(null, null, EditMode.Edit, serialNumber, dataFileId, false);

                _uiViewPresenter.ShowUIView(UIViewType.UserAccess, info);
            }
        }

        public void ResetPostLoginProcessing()
        {
            _postLoginContainer = null;
        }

        /// <summary>
        /// Opens the to-do list only when the user's preference asks for it.
        /// </summary>
        public void ShowToDoList()
        {
            using (IUIContext context = GetNewMdiParentContext())
            {
                if (context.UserPreferences.OpenWithToDoList)
                {
                    _uiViewPresenter.ShowUIView(UIViewType.ToDoList, new EntityInfo());
                }
            }
        }

        /// <summary>
        /// Closes the active file and returns the close result, or true when there is no active
        /// file. When a backup check is requested, it is turned off if online backup and restore is
        /// enabled, so the local backup prompt is skipped for such files. The backup helper is
        /// reused across calls and is only given the new context.
        /// </summary>
        public bool CloseCompanyFile(bool doBackupCheck = true)
        {
            if (_uiViewPresenter.ActiveCompanyFile == null)
            {
                _logger.Information("Company File: close skipped. Reason=NoActiveCompanyFile");
                return true;
            }

            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            var backupCheckRequested = doBackupCheck;
            Stopwatch closeCompanyFileTimer = Stopwatch.StartNew();
            _logger.Information("Company File: close started. RequestedBackupCheck={0}, IsForcedLogout={1}",
                backupCheckRequested,
                _uiViewPresenter.IsForcedCompanyLogout);

            if (doBackupCheck)
            {
                IUIContext uiContext = GetNewMdiParentContext();


                if (_onlineBackupRestoreHelper == null)
                {
                    _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(uiContext);
                }
                else
                {
                    _onlineBackupRestoreHelper.ResetContext(uiContext);
                }

                doBackupCheck = !_onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
            }


            // The close outcome is logged together with the requested and effective backup flags
            // and the elapsed time.
            bool success = activeCompanyFile.Close(doBackupCheck);
            _logger.Information(
                "Company File: close completed. CloseSucceeded={0}, RequestedBackupCheck={1}, EffectiveBackupCheck={2}, IsForcedLogout={3}, DurationMs={4}",
                success,
                backupCheckRequested,
                doBackupCheck,
                _uiViewPresenter.IsForcedCompanyLogout,
                closeCompanyFileTimer.ElapsedMilliseconds);
            return success;
        }

        /// <summary>
        /// After a file closes, open report windows are closed, and the help utility and the
        /// per-file authentication cache are reset, so nothing from that file carries into the next
        /// one.
        /// </summary>
        private void ActiveCompanyFileClosed(object sender, EventArgs e)
        {
            _reportFactoryWrapper.CloseWindows();
            HelpUtility.ResetHelpUtility();
            AuthenticationCache.Instance.ClearCompanyFileCache();
        }

        /// <summary>
        /// Close-time handler for the active file, run in a fixed order. An open import assist
        /// application, or child forms that do not close, cancel the close. Otherwise the optional
        /// backup prompt is shown, the background loader is stopped, the user is logged out and a
        /// silent upgrade is queued. Online credentials are then cleared, and the file is removed
        /// from the presenter's list.
        /// </summary>
        private void ActiveCompanyFileClosing(object sender, CompanyFileClosingEventArgs e)
        {
            if (_viewModel.AllowOpenImportAssistApplication)
            {
                _logger.Information("Company File: close verification cancelled. Reason=ImportAssistApplicationOpen");
                e.Cancel = true;
                return;
            }

            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            bool isCompanyFileOnline = activeCompanyFile != null ? activeCompanyFile.IsOnlineFile : false;
            // A forced logout never prompts for a backup, whatever the caller asked for.
            bool needsBackup = e.DoBackupCheck && !_uiViewPresenter.IsForcedCompanyLogout;
            if (needsBackup)
            {
                needsBackup = NeedToDoBackup(activeCompanyFile);
            }

            _logger.Information(
                "Company File: close verification started. RequestedBackupCheck={0}, EffectiveBackupRequired={1}, IsForcedLogout={2}",
                e.DoBackupCheck,
                needsBackup,
                _uiViewPresenter.IsForcedCompanyLogout);


            // HandledEventArgs starts with Handled set to false, so the close is cancelled unless
            // a listener reports that the child forms closed. With no listener, the close is
            // always cancelled.
            if (CloseAllChildForms() == false)
            {
                _logger.Information("Company File: close verification cancelled. Reason=ChildFormsOpen");
                e.Cancel = true;
                return;
            }

            if (needsBackup)
            {
                _logger.Information("Company File: close backup prompt shown.");
                var info = new EntityInfo(null, null, EditMode.None, isCompanyFileOnline ? CompanyFileType.Online : CompanyFileType.Local);
                var dialogResult = _uiViewPresenter.ShowUIViewDialog(UIViewType.BackupRestoreConfirmation, info);
                _logger.Information("Company File: close backup dialog completed. DialogResult={0}",
                    dialogResult ?? "none");
            }

            // Disposes the background loader before logout and clears the field, so a later
            // StartCompanyFileLoader can create a new loader.
            StopCompanyFileLoader();

            string logoutIssueReason = null;

            if (activeCompanyFile != null)
            {
                try
                {
                    
                    // Logout and upgrade queuing run only when the file still matches its online
                    // record. A file whose online id no longer matches is just removed from the
                    // list.
                    if (IsCompanyFileValid(activeCompanyFile))
                    {
                        activeCompanyFile.Logout();
                        EnqueueSilentCompanyFileUpgrade(activeCompanyFile);
                    }
                }
                catch (HuxleySessionTimeoutException)
                {
                    // Connection and session failures during logout are recorded in
                    // logoutIssueReason and swallowed, so the close still completes. Any exception
                    // not caught here propagates, and the file is then not removed from the list.
                    logoutIssueReason = "SessionTimeout";
                    _logger.Warning("Session has timed out.");
                    // Not showing any warnings to user, as taking them to the Welcome Screen
                }
                catch (HuxleyDataChangedConflictException ex)
                {
                    logoutIssueReason = "DataChangedConflict";
                    _logger.Warning("Data change conflict while logging out", ex);
                    // Not showing any warnings to user, as taking them to the Welcome Screen
                }
                catch (TimeoutException)
                {
                    // Catch connection timeouts, are not swallowed up by the the DecoratorAbortException catcher
                    logoutIssueReason = "Timeout";
                    // Not showing any warnings to user, as taking them to the Welcome Screen
                }
                catch (CommunicationException)
                {
                    logoutIssueReason = "CommunicationException";
                    // Not showing any warnings to user, as taking them to the Welcome Screen
                }
                catch (FileLockedException)
                {
                    // Catch Circular logout. If you get a file locked exception that is thrown by the decorator for logout
                    logoutIssueReason = "FileLocked";
                    // Not showing any warnings to user, as taking them to the Welcome Screen
                }
                catch (DecoratorAbortException ex)
                {
                    // A decorator abort is swallowed only when its inner exception is one of these
                    // same four kinds. Anything else is rethrown.
                    if (ex.InnerDecoratorAbortException is HuxleySessionTimeoutException || ex.InnerDecoratorAbortException is TimeoutException ||
                        ex.InnerDecoratorAbortException is CommunicationException || ex.InnerDecoratorAbortException is FileLockedException)
                    {
                        logoutIssueReason = "DecoratorAbort_" + ex.InnerDecoratorAbortException.GetType().Name;
                        // Not showing any warnings to user, as taking them to the Welcome Screen
                    }
                    else
                    {
                        throw;
                    }

                }
                catch (HuxleySqlCeException)
                {
                    //We may get exception like ObjectDisposedException in Db3Connection
                    //To workaround this issue, do not throw the exception when forced logout
                    //since we don't care about the result of logout
                    if (_uiViewPresenter.IsForcedCompanyLogout)
                    {
                        // SqlCe failures are ignored only during a forced logout. Otherwise they
                        // propagate.
                        logoutIssueReason = "SqlCeExceptionOnForcedLogout";
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Only online files clear the token caches and the authentication cache. This step
            // runs even when logout failed and the failure was swallowed.
            if (isCompanyFileOnline)
            {
                // clear the token cache when closing an online file so that users login/password entered again allowing company file switching
                SecurityTokenCacheFactory.ReinitialiseTokenCaches();
                // clear authentication cache if there is one so that it will rollover to user access form when user login is required
                AuthenticationCache.Instance.ClearCompanyFileCache();
            }

            // Must remove it from the list of open company files
            _uiViewPresenter.RemoveCompanyFile(activeCompanyFile);

            // A swallowed logout failure is still reported as success_with_logout_issue, not as a
            // failure.
            _logger.Information(
                "Company File: close verification completed. Outcome={0}, LogoutIssueReason={1}",
                logoutIssueReason == null ? "success" : "success_with_logout_issue",
                logoutIssueReason ?? "none");
        }

        /// <summary>
        /// Queues a server-side upgrade of an online file after logout. It does nothing when either
        /// version value is missing, when anyone is still logged on, or when the change is not a
        /// minor or major upgrade. The target keeps only the major and minor parts of the updated
        /// version, so an update to 2024.3.1 asks for 2024.3.
        /// </summary>
        private void EnqueueSilentCompanyFileUpgrade(IUICompanyFile companyFile)
        {
            if(! companyFile.IsOnlineFile) { return; }

            HuxleyVersion currentVersion = _autoUpdatedVersionProvider?.CurrentVersion;
            HuxleyVersion updatedVersion = _autoUpdatedVersionProvider?.UpdatedVersion;

            if(currentVersion == null || updatedVersion == null) { return; }

            Guid companyFileId = companyFile.Id;
            var cloudClientService = _uiApplication?.CreateCollabService<ICloudFileClientService>();

            if (!string.IsNullOrEmpty(cloudClientService?.GetCompanyFileUsersLoggedOn(companyFileId))) { return; }

            if(updatedVersion.CompareVersion(currentVersion) == VersionChangeType.MinorUpgrade
               || updatedVersion.CompareVersion(currentVersion) == VersionChangeType.MajorUpgrade)
            {
                cloudClientService?.BeginUpgradeCompanyFile(companyFileId, 
                    _uiApplication?.CloudContext.LoggedInMyUsername,
                    _uiApplication?.CloudContext.CompanyFilePassword, 
                    new Version(updatedVersion.Major, updatedVersion.Minor), 
                    _uiApplication.CloudContext.ApplicationLicenceXml);
            }
        }

        /// <summary>
        /// Treats a file as valid unless it is online, has a data file guid, and its id on the
        /// service differs. An empty lookup leaves onlineFileId null, and Guid.Equals against a
        /// null Guid? is false, so an empty lookup fails the check. A NullReferenceException also
        /// makes the file invalid. A fault saying more than one record matched passes the check,
        /// and other faults propagate.
        /// </summary>
        private bool IsCompanyFileValid(IUICompanyFile companyFile)
        {
            if (companyFile.IsOnlineFile
                && companyFile.Licence.DataFileGuid != null)
            {
                Guid? onlineFileId;
                try
                {
                    onlineFileId = null;
                    string retrievedOnlineFileId = GetCompanyFileIdByDataFileGuidFromCollabService(companyFile.GetDataFileGuid());

                    if (!string.IsNullOrEmpty(retrievedOnlineFileId))
                    {
                        onlineFileId = new Guid(retrievedOnlineFileId);
                    }

                }
                catch (FaultException ex)
                {
                    if (ex.Message.Contains("Sequence contains more than one element"))
                        // this means there is more than one company files tied to this data file, and user is accessing one this company file so it passes the check
                        return true;
                    else
                        throw;
                }                
                catch (NullReferenceException ex)
                {
                    _logger.Warning("Cannot retrieve CompanyFileId By DataFileGuid correctly", ex);
                    return false;
                }

                //there is a rare possibility that the retrieved company file id is different from the controller's company file id if the company was restored under a different company file id
                if (!companyFile.Id.Equals(onlineFileId))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Asks the cloud service for the company file id tied to a data file guid, using a context
        /// that is disposed afterwards.
        /// </summary>
        private string GetCompanyFileIdByDataFileGuidFromCollabService(Guid dataFileGuid)
        {
            using (var context = GetNewMdiParentContext())
            {
                return context.CreateCollabService<ICloudFileClientService>()
                    .GetCompanyFileIdByDataFileGuid(dataFileGuid);
            }
        }

        /// <summary>
        /// To be used by UserAccessForm only, so that company file id is correctly populated for the form
        /// </summary>
        /// <returns></returns>
        public string GetCompanyFileIdByDataFileGuidForUserAccessForm()
        {
            // Online files ask the service. LAN and local files return the string form of
            // Guid.Empty.
            IUICompanyFile companyFile = _uiViewPresenter.ActiveCompanyFile;

            Guid dataFileGuid = companyFile.GetDataFileGuid();

            if (companyFile.IsOnlineFile)
            {
                //connecting to online file, call the service
                return GetCompanyFileIdByDataFileGuidFromCollabService(dataFileGuid);
            }

            //connecting to LAN or local file, we use empty guid so that UserAccessWindow is not accidentally showing company file info
            var emptyGuid = Guid.Empty;
            return emptyGuid.ToString();
        }

        /// <summary>
        /// Network library files never need this upgrade check. Other paths ask the company file
        /// service helper.
        /// </summary>
        public bool IsUpgradeToSQLCE4Required(string companyFileUri)
        {
            if (CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return false;
            }

            var companyFileServiceContext = _uiApplication.CreateService<ICompanyFileServiceHelper>();
            return companyFileServiceContext.IsUpgradeToSQLCE4Required(companyFileUri);
        }

        /// <summary>
        /// Reads metadata from a local file or a library server and builds a version record.
        /// Region, product code, the education flag and the version numbers fall back to Unknown,
        /// false or 0 when they cannot be parsed. SchemaVersion accepts a dotted version or a bare
        /// integer: 24.1 gives schema 24, and 24, which Version.TryParse rejects, is read as an
        /// integer and also gives 24. A missing key throws KeyNotFoundException, which is reported
        /// as InvalidCompanyFileVersionMetaData.
        /// </summary>
        public CompanyFileVersion GetCompanyFileVersion(string companyFilePath)
        {
            var metaDataDictionary = GetCompanyFileMetaData(companyFilePath);
            
            try
            {
                ComplianceRegion complianceRegion;
                if (!Enum.TryParse(metaDataDictionary[ComplianceRegionName], out complianceRegion))
                {
                    complianceRegion = ComplianceRegion.Unknown;
                }
                ProductCode productCode;
                if (!Enum.TryParse(metaDataDictionary[ProductCodeName], out productCode))
                {
                    productCode = ProductCode.Unknown;
                }
                bool isEducation;
                if (!bool.TryParse(metaDataDictionary["IsEducation"], out isEducation))
                {
                    isEducation = false;
                }
                int majorVersion;
                if (!int.TryParse(metaDataDictionary["MajorVersion"], out majorVersion))
                {
                    majorVersion = 0;
                }
                int minorVersion;
                if (!int.TryParse(metaDataDictionary["MinorVersion"], out minorVersion))
                {
                    minorVersion = 0;
                }
                Version schemaVersion;
                if (!Version.TryParse(metaDataDictionary["SchemaVersion"], out schemaVersion))
                {
                    int schemaVersionMajorOnly;
                    if (!int.TryParse(metaDataDictionary["SchemaVersion"], out schemaVersionMajorOnly))
                    {
                        // Neither form parsed. This code passes through the first catch below
                        // unchanged, so it is not turned into the generic metadata error.
                        throw new HuxleyApplicationException(ExceptionCodes.UnableToParseCompanyFileVersion);
                    }
                    schemaVersion = new Version(schemaVersionMajorOnly, 0);
                }

                var productProfile = new ProductProfile(complianceRegion, productCode, isEducation);

                return new CompanyFileVersion(majorVersion, minorVersion, productProfile, schemaVersion.Major, 0);//No need to supply minor schema from this path
            }
            catch (HuxleyApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: get company file version conversion failed. ExceptionType={ex.GetType().Name}", ex);
                throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileVersionMetaData);
            }
        }

        /// <summary>
        /// Chooses how to open a network file from the versions installed on the client and the
        /// server. Non-network URIs give None. With no common version, the file opens in its own
        /// version, and the side whose highest version is lower must upgrade. When a common version
        /// equals the file version, the file opens directly; it is flagged upgradable when the
        /// client is newer and also available.
        /// </summary>
        public ProcessOpenNetworkCompanyFileResult ProcessOpenNetworkCompanyFile(
            string companyFileUri,
            Version fileVersion,
            Version currentClientVersion, 
            Version highestClientVersion, 
            Version highestServerVersion,
            List<Version> availableVersionMatches)
        {
            if(! CompanyFileConstants.IsNetworkModeFile(companyFileUri))
            {
                return new ProcessOpenNetworkCompanyFileResult {ProcessOpenNetworkCompanyFileAction = ProcessOpenNetworkCompanyFileAction.None};
            }

            if(availableVersionMatches.Count == 0)
            {
                return new ProcessOpenNetworkCompanyFileResult
                           {
                               // need to knock this back to older version anyway to force admin to open it
                               OpenInVersion = fileVersion,
                               ProcessOpenNetworkCompanyFileAction = highestClientVersion > highestServerVersion
                                   ? ProcessOpenNetworkCompanyFileAction.ServerRequiresUpgrade
                                   : ProcessOpenNetworkCompanyFileAction.ClientRequiresUpgrade
                           };
            }

            if(availableVersionMatches.Contains(fileVersion))
            {
                return new ProcessOpenNetworkCompanyFileResult
                           {
                               FileIsUpgradableInCurrentVersion = currentClientVersion > fileVersion 
                               && availableVersionMatches.Contains(currentClientVersion),
                               OpenInVersion = fileVersion,
                               ProcessOpenNetworkCompanyFileAction = ProcessOpenNetworkCompanyFileAction.OpenLogin
                           };
            }
            
            // When a common version is newer than the file, the file opens in the newest common
            // version and is marked as needing an upgrade. For example, file 2023.1 with matches
            // 2022.1 and 2024.1 opens in 2024.1. When every match is older than the file, the
            // server must upgrade if the file is newer than the server's highest version;
            // otherwise whichever side is behind must upgrade.
            var latestServerVersion = availableVersionMatches.Max();

            var isUpgradableInCurrentVersion = false;
            var fileRequiresUpgrade = false;
            Version openInVersion = fileVersion;
            
            var action = ProcessOpenNetworkCompanyFileAction.None;

            if(fileVersion < latestServerVersion)
            {
                isUpgradableInCurrentVersion = currentClientVersion > fileVersion
                                               && availableVersionMatches.Contains(currentClientVersion);
                fileRequiresUpgrade = true;
                openInVersion = latestServerVersion;
                action = ProcessOpenNetworkCompanyFileAction.OpenLogin;
            }
            else
            {
                action = fileVersion > highestServerVersion
                    ? ProcessOpenNetworkCompanyFileAction.ServerRequiresUpgrade
                    : (highestClientVersion > highestServerVersion
                           ? ProcessOpenNetworkCompanyFileAction.ServerRequiresUpgrade
                           : ProcessOpenNetworkCompanyFileAction.ClientRequiresUpgrade);
            }

             return new ProcessOpenNetworkCompanyFileResult
                           {
                                FileIsUpgradableInCurrentVersion = isUpgradableInCurrentVersion,
                                FileRequiresUpgrade = fileRequiresUpgrade,
                                OpenInVersion = openInVersion,
                                ProcessOpenNetworkCompanyFileAction = action,
                           };
        }

        /// <summary>
        /// Network paths must tokenise into a server, a nonzero port and a file path before the
        /// server is asked. Everything else is read as a local file.
        /// </summary>
        private IDictionary<string, string> GetCompanyFileMetaData(string companyFilePath)
        {
            if (CompanyFileConstants.IsNetworkModeFile(companyFilePath))
            {
                FormattingUtility.TokeniseServerNetworkPath(companyFilePath, out var serverName, out var locatorPortNo,
                    out var filePath);
                if (serverName == null || locatorPortNo == 0 || filePath == null)
                {
                    throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings,
                        "Invalid Server Library settings");
                }
                return GetNetworkCompanyFileMetaData(companyFilePath, serverName, locatorPortNo, filePath);

            }
            return GetLocalCompanyFileMetaData(companyFilePath);
        }

        /// <summary>
        /// Local metadata reading honours the SqlExpressAllowed setting. Any failure becomes
        /// InvalidCompanyFileMetaData.
        /// </summary>
        private static IDictionary<string, string> GetLocalCompanyFileMetaData(string companyFilePath)
        {
            try
            {
                var sqlExpressAllowed = ConfigurationHelper.GetAppSettingStatic(_sqlExpressAllowedKey, false);                
                var fileService = new FileMetadataService(sqlExpressAllowed);
                return fileService.GetFileMetaData(companyFilePath);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Failed to get local company file MetaData", ex);
                throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileMetaData);
            }
        }

        private IDictionary<string, string> GetNetworkCompanyFileMetaData(string companyFilePath, string serverName, int locatorPortNo, string filePath)
        {
            var metaDataXml = CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.GetCompanyFileVersionMetaData(filePath));
            var metaDataDictionary = XmlHelper.DeserializeDictionaryFromXmlString(metaDataXml);
            return metaDataDictionary;
        }

        /// <summary>
        /// Runs one call against the library service on a server and turns faults into application
        /// exception codes by their exact reason text; unknown reasons are carried as the message.
        /// FaultException is caught first because it derives from CommunicationException, so
        /// specific reasons are not reported as connection failures. A null server or a zero port
        /// skips the call and returns default, which is false for bool results.
        /// </summary>
        private T CallLibraryMethodWithExceptionConversion<T>(string serverName, int locatorPortNo, Func<ILibraryService, T> f)
        {
            if (serverName != null && locatorPortNo != 0)
            {
                using (IUIContext uiContext = GetNewMdiParentContext())
                {
                    try
                    {
                        ILibraryService libraryService = uiContext.CreateLibraryService(serverName, locatorPortNo);
                        return f(libraryService);
                    }
                    catch (FaultException ex)
                    {
                        string reason = ex.Reason.ToString();

                        if (string.Equals(reason, "The specified Company file could not be found"))
                        {
                            throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
                        }

                        if (string.Equals(reason, "The database file may be corrupted."))
                        {
                            throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileMetaData);
                        }

                        if (string.Equals(reason, "FileLocked"))
                        {
                            throw new HuxleyApplicationException(ExceptionCodes.FileLocked);
                        }

                        throw new HuxleyApplicationException(reason);
                    }
                    catch (CommunicationException)
                    {
                        throw new HuxleyApplicationException(ExceptionCodes.UnableToConnectToLocalLibraryManagementService);
                    }
                }
            }

            return default;            
        }

        /// <summary>
        /// Validates a URI before opening and returns, through companyFileUriToOpen, the form that
        /// should be opened. Sign-in may resolve a cloud URI into a non-cloud one, which then goes
        /// through the network and local checks. Network and local failures are thrown as
        /// application exceptions rather than returned; only the cloud branch can return false.
        /// </summary>
        public bool CheckCanOpenCompanyFile(string companyFileUri, out string companyFileUriToOpen)
        {
            _logger.Information("Company File: open verification starting...");
            companyFileUriToOpen = companyFileUri;

            if (CompanyFileConstants.IsCloudFile(companyFileUriToOpen))
            {
                bool canOpenCloudFile = CheckCanOpenCloudFile(companyFileUriToOpen, out string convertedUri);
                // An empty converted URI means the file stayed a cloud file, so the cloud result
                // is final.
                if (string.IsNullOrWhiteSpace(convertedUri))
                {
                    _logger.Information("Company File: open verification complete. Mode=Cloud, Outcome={0}", canOpenCloudFile ? "Success" : "Failed");
                    return canOpenCloudFile;
                }
                companyFileUriToOpen = convertedUri;
            }

            // A local-library network URI is mapped back to a plain local path when the local
            // servers are not all running.
            companyFileUriToOpen = ConvertLocalNetworkModeToLocalAccessModeIfRequired(companyFileUriToOpen);

            if (CompanyFileConstants.IsNetworkModeFile(companyFileUriToOpen))
            {
                if (!CheckCanOpenNetworkFile(companyFileUriToOpen))
                {
                    throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
                }
                _logger.Information("Company File: open verification complete. Mode=Network, Outcome=Success");
                return true;
            }
            // Local paths are made absolute before the checks, and the absolute path is what the
            // caller then opens.
            companyFileUriToOpen = _fileSystem.GetFullPath(companyFileUriToOpen);
            CheckCanOpenLocalFile(companyFileUriToOpen);
            _logger.Information("Company File: open verification complete. Mode=Local, Outcome=Success");
            return true;
        }

        /// <summary>
        /// Rewrites a local-library network URI to a path under the local library root, unless
        /// every local server for this version is running. Trimming the leading separator keeps the
        /// remainder relative when it is joined to the root.
        /// </summary>
        private string ConvertLocalNetworkModeToLocalAccessModeIfRequired(string companyFileUri)
        {
            if (!CompanyFileConstants.IsNetworkModeFile(companyFileUri) ||
                !VALNEVIK.Huxley.UI.Framework.Utilities.FormattingUtility.IsLocalLibraryFile(companyFileUri) || AreCompleteSetOfLocalServersRunning(_uiApplication.Version))
            {
                return companyFileUri;
            }

            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out string _, out int _, out string fileName);
            return _fileSystem.Combine(MyLocalLibraryPathHelper.GetLocalLibraryRoot(),
                                              fileName.TrimStart(Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Throws FileNotFound for a missing file, an empty path root, or a drive type that cannot
        /// be read. Throws NetworkPath for a network drive, and InvalidCompanyFileExtension for a
        /// missing or disallowed extension. The extension comparison ignores case, so Shop.MYOX
        /// passes. .mdf passes only when the SqlExpressAllowed setting is true.
        /// </summary>
        public void CheckCanOpenLocalFile(string companyFileName)
        {
            if (!_fileSystem.Exist(companyFileName))
            {
                throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
            }

            string pathRoot = _fileSystem.GetPathRoot(companyFileName);

            if (string.IsNullOrWhiteSpace(pathRoot))
            {
                throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
            }

            var driveType = DriveType.Unknown;
            try
            {
                driveType = _fileSystem.DriveType(pathRoot);
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().ErrorException(
                    $"Failed to CheckCanOpenLocalFile companyFileName: {companyFileName ?? "NULL"}, pathRoot: {pathRoot ?? "NULL"}", e);
                throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
            }

            if (driveType == DriveType.Network)
            {
                throw new HuxleyApplicationException(ExceptionCodes.NetworkPath);
            }

            if (!_fileSystem.HasExtension(companyFileName))
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileExtension);
            }

            string fileExtension = _fileSystem.GetExtension(companyFileName);

            var allowedExtensions = ConfigurationHelper.GetAppSettingStatic(_sqlExpressAllowedKey, false)
                ? new[] { ".myox", ".mdf" }
                : new[] { ".myox" };
            if (!allowedExtensions.Any(ext => string.Equals(fileExtension, ext, StringComparison.OrdinalIgnoreCase)))
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidCompanyFileExtension);
            }
        }

        /// <summary>
        /// Signs in with the URI held in a CompanyFileInformation and reads its name back
        /// afterwards. If that name is no longer a cloud URI, it is handed back through
        /// convertedUri with a true result. Otherwise the result needs both a successful sign-in
        /// and a confirmed online file.
        /// </summary>
        private bool CheckCanOpenCloudFile(string companyFileUri, out string convertedUri)
        {
            convertedUri = null;
            using (IUIContext context = GetNewMdiParentContext())
            {
                var companyFileInfo = new CompanyFileInformation
                {
                    CompanyFileName = companyFileUri
                };
                context.LoggedIntoCloud = LogIntoCloud(companyFileInfo);
                companyFileUri = companyFileInfo.CompanyFileName;

                if (! CompanyFileConstants.IsCloudFile(companyFileUri))
                {
                    convertedUri = companyFileUri;
                    return true;
                }

                return context.LoggedIntoCloud && OnlineCompanyFileHelper.CheckOnlineCompanyFileExists(companyFileUri, context, _messageBoxAlert);
            }
        }

        /// <summary>
        /// Should only be called for cloud file.
        /// If not logged into the cloud and CheckEntitlementStatus() is called, the method will throw an invalid operation exception
        /// </summary>
        /// <param name="companyFileUri"></param>
        /// <returns></returns>
        public bool CheckEntitlementStatus(string companyFileUri)
        {
            // Must be called for a cloud URI after sign-in; if either precondition fails, it
            // throws InvalidOperationException. A file entitled to a free subscription opens
            // straight away. Otherwise an entitlement alert is shown. Portal-and-cancel choices
            // return false. Portal-and-continue choices open the portal to update the subscription
            // and also return false. Any other result returns true.
            if (!CompanyFileConstants.IsCloudFile(companyFileUri))
            {
                throw new InvalidOperationException("CompanyFileUri must be a CloudFile");
            }

            using (IUIContext context = GetNewMdiParentContext())
            {
                //if we have already logged into the cloud at the time this method is called, proceed to check the file entitlement
                if (!context.LoggedIntoCloud)
                {
                    throw new InvalidOperationException("Should be logged into cloud before calling this CheckEntitlementStatus()");
                }

                var fileId = OnlineCompanyFileHelper.ExtractCompanyFileId(companyFileUri);

                CompanyFileSubscriptionInfo subscriptionInfo = context.CreateCollabService<ICloudFileClientService>().GetSubscriptionInfoForCompanyFile(fileId);

                if (subscriptionInfo.EntitlementStatus == EntitlementStatus.EntitledForFreeSubscription)
                {
                    return true;
                }

                DialogResultStatus entitlementMessageReason = LibraryBrowserHelper.ShowEntitlementAlert(context, fileId, subscriptionInfo, _messageBoxAlert);

                switch (entitlementMessageReason)
                {
                    case DialogResultStatus.LaunchPortalAndCancelDueToNoEntitlement:
                    case DialogResultStatus.LaunchPortalAndCancelDueToNoLicenses:
                    case DialogResultStatus.NoActiveCompanyFilesLaunchPortalAndCancel:
                        return false;
                    case DialogResultStatus.EntitledForFreeSubscriptionLaunchPortalAndContinue:
                    case DialogResultStatus.EntitledPlusLaunchPortalAndContinue:
                    case DialogResultStatus.LaunchPortalAndContinue:
                        _onlineCompanyFileHelper.LaunchPortalUriToUpdateSubscription(context, fileId, subscriptionInfo.DataFileGuid, entitlementMessageReason, new ValnevikPortalSettingsHelper());
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// A missing server or port yields false through the helper's default.
        /// CheckCanOpenCompanyFile reports that as FileNotFound.
        /// </summary>
        private bool CheckCanOpenNetworkFile(string companyFileUri)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUri, out var serverName, out var locatorPortNo,
                out var filePath);
            return CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.FileExists(filePath));
        }

        /// <summary>
        /// Compares a file's schema major version with the client's. With a client major of 24, 23
        /// gives Downgrade, 25 gives Upgrade and 24 gives Equal.
        /// </summary>
        public VersionCompare GetVersionCompareValue(int dbSchemaVersion)
        {
            var schemaVersionSupported = DatabaseSchemaVersion.Current.Major;

            if (dbSchemaVersion < schemaVersionSupported)
            {
                return VersionCompare.Downgrade;
            }

            if (dbSchemaVersion > schemaVersionSupported)
            {
                return VersionCompare.Upgrade;
            }
            return VersionCompare.Equal;
        }

        /// <summary>
        /// The text after the cloud prefix must be a guid. A malformed one throws FormatException
        /// before the try block. A failure to list files, or no matching file, is logged and
        /// becomes FileNotFound.
        /// </summary>
        public CloudFileDisplayInfo GetCloudFileDisplayInfo(string companyFileName)
        {
            var id = new Guid(companyFileName.Substring(CompanyFileConstants.CloudFilePrefix.Length));
            try
            {
                return _uiApplication.CreateCollabService<ICloudFileClientService>().ListCompanyFiles().First(p => p.Id == id);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: failed to get cloud file display info. ExceptionType={ex.GetType().Name}", ex);
                throw new HuxleyApplicationException(ExceptionCodes.FileNotFound);
            }
        }

        /// <summary>
        /// Reads the logged-on users from the library server and joins their values, each followed
        /// by a newline. Invalid tokens throw InvalidLibrarySettings, and service errors here are
        /// not converted.
        /// </summary>
        public string GetNetworkCompanyFileUsersLoggedOn(string companyFilePath)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFilePath, out var serverName, out var locatorPortNo,
                out var filePath);

            if (serverName == null || locatorPortNo == 0 || filePath == null)
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidLibrarySettings,
                    "Invalid Server Library settings");
            }

            Dictionary<string, string> usersLoggedOn;
            using (IUIContext uiContext = GetNewMdiParentContext())
            {
                ILibraryService libraryService = uiContext.CreateLibraryService(serverName, locatorPortNo);
                usersLoggedOn =
                    XmlHelper.DeserializeDictionaryFromXmlString(libraryService.GetCompanyFileUsersLoggedOn(filePath));
            }

            return usersLoggedOn.Aggregate(string.Empty, (current, user) => current + (user.Value + "\n"));
        }

        /// <summary>
        /// Builds the same newline-terminated join for a local file, but any failure is logged and
        /// yields an empty string.
        /// </summary>
        public string GetLocalCompanyFileUsersLoggedOn(string companyFilePath)
        {
            try
            {
                using (IUIContext uiContext = GetNewMdiParentContext())
                {
                    var compFileService = uiContext.CreateService<ICompanyFileServiceHelper>(false);
                    var usersDictionary = compFileService.GetUsersLoggedOn(companyFilePath);
                    return usersDictionary.Aggregate(string.Empty, (current, user) => current + (user.Value + "\n"));
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Failed to get the users logged on to '{companyFilePath}", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Picks the source by URI kind in the usual cloud, network, local order, then removes
        /// repeated names from the combined text.
        /// </summary>
        public string GetCompanyFileUsersLoggedOn(string companyFileUri)
        {
            var userList = CompanyFileConstants.IsCloudFile(companyFileUri)
                ? GetCloudCompanyFileUsersLoggedOn(companyFileUri) : CompanyFileConstants.IsNetworkModeFile(companyFileUri) 
                ? GetNetworkCompanyFileUsersLoggedOn(companyFileUri) : GetLocalCompanyFileUsersLoggedOn(companyFileUri);
            
            return DeDupeUsersList(userList, "\n");
        }

        /// <summary>
        /// Splits on each character of the separator, removes repeats and joins the rest again. For
        /// example, a\nb\na\n splits into a, b, a and an empty string, and comes back as a\nb\n.
        /// </summary>
        internal string DeDupeUsersList(string userList, string seperator)
        {
            List<string> usersLoggedOn = userList.Split(seperator.ToCharArray()).ToList().Distinct().ToList();
            return string.Join(seperator, usersLoggedOn.ToArray());
        }

        /// <summary>
        /// Requires a cloud URI and throws InvalidArgument otherwise. A service failure is logged
        /// and, like an empty or null reply, gives an empty string.
        /// </summary>
        public string GetCloudCompanyFileUsersLoggedOn(string onlineCompanyFileName)
        {
            if (!CompanyFileConstants.IsCloudFile(onlineCompanyFileName))
            {
                throw new HuxleyApplicationException(ExceptionCodes.InvalidArgument);
            }
            var fileId = CompanyFileConstants.GetOnlineCompanyFileId(onlineCompanyFileName);
            var cloudFileClientService = _uiApplication.CreateCollabService<ICloudFileClientService>();
            string result;
            try
            {
                result = cloudFileClientService.GetCompanyFileUsersLoggedOn(fileId);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Company File: failed to get cloud users logged on. ExceptionType={ex.GetType().Name}", ex);
                result = null;
            }

            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            return "";
        }

        /// <summary>
        /// Counts newline characters, so a\nb\n gives 2. A list without a final newline counts one
        /// fewer than its names.
        /// </summary>
        public int GetCloudCompanyFileUsersLoggedOnCount(string onlineCompanyFileName)
        {
            var userList = GetCloudCompanyFileUsersLoggedOn(onlineCompanyFileName);
            if (!string.IsNullOrEmpty(userList))
            {
                return userList.Count(c => c == '\n');
            }
            else
                return 0;
        }

        #region Call Back Handlers

        /// <summary>
        /// Raises the request and reads back whether a listener set Handled.
        /// ActiveCompanyFileClosing cancels the close when this returns false.
        /// </summary>
        private bool CloseAllChildForms()
        {
            var argsIssue = new HandledEventArgs(false);
            OnCloseAllChildFormsRequest(argsIssue);
            return argsIssue.Handled;
        }

        #endregion

        #region CloseAllChildFormEvent

        public event HandledEventHandler CloseAllChildFormsRequest;
        /// <summary>
        /// Virtual, so a derived type can change how the request is raised.
        /// </summary>
        public virtual void OnCloseAllChildFormsRequest(HandledEventArgs args)
        {
            CloseAllChildFormsRequest?.Invoke(this, args);
        }

        #endregion

        /// <summary>
        /// Starts the background loader for the active file and returns its task. The loader
        /// receives GetNewMdiParentContext as a factory for its own contexts. Calling this again
        /// before StopCompanyFileLoader or Dispose throws InvalidOperationException.
        /// </summary>
        public Task StartCompanyFileLoader()
        {
            if (_companyFileLoader != null)
            {
                throw new InvalidOperationException();
            }

            _companyFileLoader = new CompanyFileLoader(_uiViewPresenter.ActiveCompanyFile);

            return _companyFileLoader.Run(GetNewMdiParentContext);
        }

        private void StopCompanyFileLoader()
        {
            if (_companyFileLoader == null)
            {
                return;
            }

            _companyFileLoader.Dispose();
            _companyFileLoader = null;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the loader and clears the status bar text. Because the loader field is cleared,
        /// a second call does not dispose it again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (_companyFileLoader != null)
            {
                _companyFileLoader.Dispose();
                _companyFileLoader = null;
            }

            _viewModel.StatusBarText = string.Empty;
        }

        /// <summary>
        /// Signs out of the cloud, publishes a logout event and marks the context as signed out.
        /// The flag carried on the event says whether the web session should be revoked.
        /// </summary>
        public void LogOutFromCloud(bool revokeWebSession = true)
        {
            using (IUIContext context = GetNewMdiParentContext())
            {
                context.CloudContext.CloudSignOut();

                UIContext.EventPublisher.Publish(new LogOutEvent(revokeWebSession, "CSMDIParentController.LogOutFromCloud"));
                context.LoggedIntoCloud = false;
            }
        }

        /// <summary>
        /// Created on the first call and reused afterwards. Later calls ignore the context they are
        /// given.
        /// </summary>
        public IIdamAuthenticator GetIdamAuthenticator(IUIContext context)
        {
            return _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, context));
        }

        /// <summary>
        /// Returns true at once when already signed in. Otherwise it creates a context, attaches
        /// the application to its presenter and runs the authenticator's login with the given file
        /// info.
        /// </summary>
        public bool LogIntoCloud(CompanyFileInformation companyFileInfo = null)
        {
            if (_uiApplication.LoggedIntoCloud)
            {
                return _uiApplication.LoggedIntoCloud;
            }
            IUIContext uiContext = GetNewMdiParentContext();
            uiContext.Presenter.SetApplication(_uiApplication);
            
            var idamAuthenticator = GetIdamAuthenticator(uiContext);
            return idamAuthenticator.LogIn(companyFileInfo);
        }

        /// <summary>
        /// Asynchronous form of LogIntoCloud with the same early return. The cancellation token is
        /// passed on to the authenticator.
        /// </summary>
        public async Task<bool> LogIntoCloudAsync(CompanyFileInformation companyFileInfo = null, CancellationToken cancellationToken = default)
        {
            if (_uiApplication.LoggedIntoCloud)
            {
                return _uiApplication.LoggedIntoCloud;
            }
            IUIContext uiContext = GetNewMdiParentContext();
            uiContext.Presenter.SetApplication(_uiApplication);
            
            var idamAuthenticator = GetIdamAuthenticator(uiContext);
            return await idamAuthenticator.LogInAsync(companyFileInfo, cancellationToken);
        }

        public bool IsNonLibraryFilePath(string companyFileName)
        {
            return SqlCeFileUtility.IsLocalMachineNonUncPath(Path.GetDirectoryName(companyFileName));
        }

        /// <summary>
        /// The Importing of Retail Manager files should probably have been a method on the ApplicationServices layer 
        /// for better decoupling from the ui. Currently this only works properly for localhost only.
        /// </summary>
        public void ImportRetailManagerTask()
        {
            // Looks for the retail file in the user's documents folder and does nothing when it is
            // absent. After a Yes, it imports the data, reports the success, skipped and warning
            // counts, and marks the header as imported in place. The next run then stops at the
            // header check. Any exception is logged and swallowed.
            using (IUIContext context = GetNewMdiParentContext())
            {
                try
                {
                    var import = context.CreateService<IRetailManagerImportService>(false);

                    var fileName = Path.Combine(context.GetCurrentUserDocumentsPath(true), RetailManagerFileName);

                    if (!File.Exists(fileName))
                    {
                        return;
                    }

                    if (_messageBoxAlert.Show(MessageBoxAlertType.Error, Languages.CSMDIParent_PerformRetailImport,
                                        MessageBoxAlertButtons.YesNo) == DialogResult.Yes)
                    {
                        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite))
                        {
                            var data = import.OpenData(stream);
                            var header = import.GetHeader(data);

                            // If header already imported or null, abort - this will only be imported once.
                            if (header == null || header.Contains(ImportedFileTag))
                            {
                                MessageBoxAlert.Show(MessageBoxAlertType.Warning,
                                    Languages.CSMDIParent_PerformRetailImportCancelled);
                                return;
                            }

                            // Import.
                            var result = import.ImportData(data, false).ToListWithCheck();
                            // Counts results by type. For example, 5 successes, 1 failure and 2
                            // warnings give 5 imported, 1 skipped and 2 with warnings.
                            var message = string.Format("{0} records imported without errors.",
                                result.Count(x => x.Type == ImportResultType.Success));
                            message += string.Format("\r\n{0} records skipped.",
                                result.Count(x => x.Type == ImportResultType.Failed));
                            message += string.Format("\r\n{0} records imported with warnings.",
                                result.Count(x => x.Type == ImportResultType.Warning));

                            // Update header so import will only execute once.
                            UpdateRetailHeader(stream, header);

                            _messageBoxAlert.Show(MessageBoxAlertType.Warning, message);

                            // Close file
                            stream.Flush();
                            stream.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Failed to Perform Retail Import.", ex);
                }
            }
        }

        /// <summary>
        /// Replaces EXPORTED data tag in header with IMPORTED data tag, remains the same length and has the same part codes
        /// Reads all the data/rows in from the stream after the header.
        /// Seeks to the start and then writes new header then writes the rows back in.
        /// This ensures the import doesn't occur more than once.
        /// Disadvantages are the file gets read in full and separate writes for header and rows rather than just
        /// seeking the the header (changing the EXPORTED to IMPORTED) then seeking to the location they want large data changes)
        /// </summary>
        /// <param name="st"></param>
        /// <param name="header"></param>
        private static void UpdateRetailHeader(Stream st, string header)
        {
            // The remainder of the file starts header.Length bytes in; for a 40-byte file with a
            // 12-character header, 28 bytes are read in one call, and a short read throws. Writing
            // then restarts at the beginning: first the header with the tag replaced, then the
            // saved bytes. The two tags have the same length, so the file length does not change.
            var len = Convert.ToInt32(st.Length - header.Length);
            var imported = new byte[len]; // read rest of the original file.
            st.Seek(header.Length, SeekOrigin.Begin);
            if (st.Read(imported, 0, len) != len)
            {
                throw new HuxleyApplicationException("Unable to read RetailManager Import file.");
            }

            // replace [EXPORTED] with [IMPORTED] ensuring that nothing after the header changes.
            var hdr = header.Replace(ExportedFileTag, ImportedFileTag);
            var importedheader = Encoding.UTF8.GetBytes(hdr);

            st.Seek(0, SeekOrigin.Begin); // Seek to beginning of header.
            st.Write(importedheader, 0, importedheader.Length);
            st.Write(imported, 0, imported.Length);
        }

        /// <summary>
        /// Formats the product code, a space and the major version, adding .minor only when a minor
        /// version is given. Code AB with 2024 and 1 gives AB 2024.1; with no minor it gives AB
        /// 2024.
        /// </summary>
        internal static string GetProductName(int versionMajor, int? minorVersion, string productCode)
        {
            var productName = new StringBuilder();
            productName.AppendFormat("{0}", productCode);
            productName.AppendFormat(" {0}", versionMajor);
            // append the minor version if it exists
            if (minorVersion.HasValue)
            {
                productName.AppendFormat(".{0}", minorVersion.Value);
            }
            return productName.ToString();
        }

        /// <summary>This code is a bit hacky. The problem is that the writes with file locks are handled
        /// in the communication decorator which is okay for the read operation that is called first, however an 
        /// exception is thrown for a communication exception and the write affecting (PerformDataChanginAction) is
        /// cached and relayed up when rebooting to the old version. For now this is a quick fix that clears and restarts
        /// the welcome screen on a communication exception preventing the crash on main welcome display.
        /// Ideally the code should cache until the connection is reestablished and then carry out the write operation again
        /// silently.</summary>
        /// <param name="isCloudFile"></param>
        /// <param name="companyFile"></param>
        /// <param name="ex"></param>
        /// <param name="openReadOnlyCompanyFile"></param>
        public bool HandleExceptionOnOpenCompanyFile(bool isCloudFile, string companyFile, Exception ex, Action<string> openReadOnlyCompanyFile)
        {
            // Handles only communication failures on cloud files, by showing the no-local-copy
            // message. Every other case returns false, leaving it to the caller.
            bool handled = false;
            if (isCloudFile && _communicationExceptionHandler.IsCommunicationException(ex))
            {
                _communicationExceptionHandler.ShowMessageOnlineFileWithNoLocalCopy(_messageBoxAlert);
                handled = true;
            }
            return handled;
        }

        public bool HandleHuxleyApplicationException(HuxleyApplicationException hax, string companyFileUri,
            bool selectedInLibraryBrowser, out WelcomeSelectionInformation reprocessWelcomeSelectionInfo)
        {
            // Tests the exception code in a fixed order, stops at the first match and shows one
            // message. reprocessWelcomeSelectionInfo tells the caller what to do next: show the
            // library browser, or, after a FileLocked retry, reopen the file read-only. Codes that
            // no branch matches go to the server locator processor, and its result is returned.
            bool handled = false;
            reprocessWelcomeSelectionInfo = null;
            if (hax.ExceptionCode == ExceptionCodes.UnableToConnectToLocalLibraryService ||
                hax.ExceptionCode == ExceptionCodes.UnableToConnectToLocalLibraryManagementService)
            {
                handled = true;
                // The message names the server only for library files that are not local.
                string messageText = VALNEVIK.Huxley.UI.Framework.Utilities.FormattingUtility.IsLocalLibraryFile(companyFileUri) ? Languages.UnableToConnectToLocalLibraryMessage :
                    string.Format(Languages.UnableToConnectToNetworkLibraryMessage,
                        VALNEVIK.Huxley.UI.Framework.Utilities.FormattingUtility.GetServerNameOrIpAddress(companyFileUri));
                _messageBoxAlert.Show(MessageBoxAlertType.Information, messageText, Languages.UnableToConnectTitle, MessageBoxAlertButtons.OK, null, Languages.MessageBoxAlert_Close);
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.InvalidCompanyFileMetaData)
            {
                handled = true;
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.FileCorruptedMessage,
                    Languages.Generic_UnableToPerformThisAction, MessageBoxAlertButtons.OK);
                if (selectedInLibraryBrowser)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        SelectedOption = WelcomeSelection.ShowLibraryBrowser
                    };
                }
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.FileLocked)
            {
                handled = true;
                // Retry returns at once with a read-only reopen request, before the library
                // browser choice is considered.
                var dialogResult = _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.FileLockedMessage, Languages.Generic_UnableToPerformThisAction, MessageBoxAlertButtons.RetryCancel);
                if (dialogResult == DialogResult.Retry)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        FileName = companyFileUri,
                        SelectedOption = WelcomeSelection.OpenReadOnlyFile,
                    };
                    return true;
                }
            
                if (selectedInLibraryBrowser)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        SelectedOption = WelcomeSelection.ShowLibraryBrowser
                    };

                }
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.FileNotFound)
            {
                handled = true;
                if (_messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Generic_CompanyFileCantBeFoundMessage, Languages.Generic_CompanyFileCantBeFoundTitle, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_OpenLibraryBrowser, null, Languages.MessageBoxAlert_Close) == DialogResult.OK)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        SelectedOption = WelcomeSelection.ShowLibraryBrowser
                    };
                }
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.NetworkPath)
            {
                handled = true;
                if (_messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Generic_CantOpenCompanyFileOnNetworkPathMessage, Languages.UserLogin_CannotOpenCompanyFile_Title, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_OpenLibraryBrowser, null, Languages.MessageBoxAlert_Close) == DialogResult.OK)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        SelectedOption = WelcomeSelection.ShowLibraryBrowser
                    };
                }
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.InvalidCompanyFileExtension)
            {
                handled = true;
                if (_messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Generic_IsNotACompanyFileMessage, Languages.UserLogin_CannotOpenCompanyFile_Title, MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_OpenLibraryBrowser, null, Languages.MessageBoxAlert_Close) == DialogResult.OK)
                {
                    reprocessWelcomeSelectionInfo = new WelcomeSelectionInformation
                    {
                        SelectedOption = WelcomeSelection.ShowLibraryBrowser
                    };
                }
            }

            if (!handled && hax.ExceptionCode == ExceptionCodes.CompanyFileUpgradeRequired)
            {
                handled = true;
                _messageBoxAlert.Show(MessageBoxAlertType.Information, Languages.Enum_ExceptionCode_ProductVersionMismatch);
            }

            if (!handled)
            {
                handled = NetworkOperationExceptionProcessor.ProcessServerLocatorException(hax, _messageBoxAlert);
            }

            return handled;
        }

        /// <summary>
        /// Writes the field help preference for the signed-in user, then clears the cached
        /// preferences so the next read gets the new value. Nothing is written without an active
        /// writable file, a current user, the service and stored preferences.
        /// </summary>
        public void SetShowFieldHelpUserPreference(bool showFieldHelp)
        {
            IUICompanyFile activeCompanyFile = _uiViewPresenter.ActiveCompanyFile;
            if (activeCompanyFile == null || activeCompanyFile.IsReadOnly)
            {
                return;
            }

            using (IUIContext context = GetNewMdiParentContext())
            {
                if (context.CurrentUser != null)
                {
                    var userPrefsService = context.CreateService<IUserPreferencesService>(false);
                    if (userPrefsService == null) { return; }

                    var userPrefs = userPrefsService.GetPreferences(context.CurrentUser.Id);

                    if (userPrefs == null) { return; }

                    userPrefs.ShowFieldHelp = showFieldHelp;

                    userPrefsService.SetPreferences(userPrefs);
                    context.ClearCache(SetType.UserPreference);
                }
            }
        }

        /// <summary>
        /// Local access files already carry a full path. Other files hold a path relative to the
        /// local server's root, which is fetched from the local library server and joined. The
        /// leading separator is trimmed because Path.Combine returns the second part alone when it
        /// starts with a separator. A path with no file name part throws ApplicationException.
        /// </summary>
        internal string GetActiveCompanyFilePath()
        {
            var companyFile = _uiViewPresenter.ActiveCompanyFile;

            if (companyFile.IsLocalFileAccess)
            {
                return companyFile.LibraryPath;
            }
            var filenameWithRelativePath = companyFile.LibraryPath.TrimStart(Path.DirectorySeparatorChar);

            if (string.IsNullOrWhiteSpace(Path.GetFileName(filenameWithRelativePath)))
            {
                throw new ApplicationException();
            }

            var serverRootPath = CallLibraryMethodWithExceptionConversion(Constants.HuxleyServer_Name_Local,
                companyFile.Application.GetLocalServerLocatorPortNumber(), a => a.GetServerRootpath());

            return Path.Combine(serverRootPath, filenameWithRelativePath);
        }

        /// <summary>
        /// Picks which bank feeds window to open for the current state, using a new context.
        /// </summary>
        public UIViewType BankFeedsWindowToLaunch()
        {
            return BankFeedsNavigationUtility.GetBankFeedsWindowToLaunch(GetNewMdiParentContext());
        }

        /// <summary>
        /// Returns the path of Custom.dic in the user's product data folder. When that file is
        /// missing, older version folders for the current region are searched newest first, from
        /// 2012.5 down to 2011.1, and the first match is copied in. The path is returned even when
        /// nothing was found or copied.
        /// </summary>
        public string GetCustomDictionaryFile()
        {
            string customDictionaryBaseFolder = PathUtils.GetUserAppDataProductBaseFolder(true);
            string destinationFilePath = _fileSystem.Combine(customDictionaryBaseFolder, "Custom.dic");

            if (!_fileSystem.Exist(destinationFilePath))
            {
                _logger.Information($"Custom dictionary does not exist in '{customDictionaryBaseFolder}'");

                var majorMinorVersionsInBackwardSeq = new List<string> { "2012.5", "2012.4", "2012.3", "2012.2", "2012.1", "2012.0", "2011.1" };
                var complianceRegion = _uiViewPresenter.ProductProfile.ComplianceRegion.ToString();
                
                foreach (var majorMinorVersion in majorMinorVersionsInBackwardSeq)
                {
                    var majorMinorBaseDirectory = $"{customDictionaryBaseFolder}\\{majorMinorVersion}\\{complianceRegion}";
                    var majorMinorFilePath = _fileSystem.Combine(majorMinorBaseDirectory, "Custom.dic");

                    if (_fileSystem.Exist(majorMinorFilePath))
                    {
                        _fileSystem.CopyFile(majorMinorFilePath, destinationFilePath,true);
                        _logger.Information($"Custom dictionary copied from '{majorMinorBaseDirectory}'");
                        break;
                    }
                }
            }

            return destinationFilePath;
        }

        /// <summary>
        /// Polls the library server until its cache lists the file, checking maxRetryCount plus one
        /// times and sleeping between checks. With the defaults that is four checks and up to 1500
        /// ms of sleeping, during which the calling thread is blocked. After the last miss it logs
        /// the failure, shows a restore-failed warning and returns false.
        /// </summary>
        public bool WaitTillLibraryCacheIsUpdatedWithCompanyFile(string companyFileUriToOpen, int sleepInterval=500, int maxRetryCount = 3)
        {
            FormattingUtility.TokeniseServerNetworkPath(companyFileUriToOpen, out var serverName, out var locatorPortNo, out var filePath);
            var result = false;
            for(int count=0;count<=maxRetryCount ;count++)
            {
                if (CallLibraryMethodWithExceptionConversion(serverName, locatorPortNo, a => a.CompanyFileExistsInCache(filePath)))
                {
                    result = true;
                    break;
                }
                if(count< maxRetryCount)
                {
                    Thread.Sleep(sleepInterval);
                    continue;
                }
                _logger.Error("Company file could not be added to library cache during restore process");
                _messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CSMDIParent_RestoreFailed);
            }

            return result;
        }

        /// <summary>
        /// True when the file seen through a new context is an online file.
        /// </summary>
        public bool CanLoadInTray()
        {
            using (IUIContext uiContext = GetNewMdiParentContext())
            {
                return uiContext.IsOnlineFile;
            }
        }

        public void LoadMerchantConfigurationFromExternalServices()
        {
            _uiViewPresenter.ActiveCompanyFile.LoadDataCacheFromExternalServices();
        }

        /// <summary>
        /// Updates invoice finance state only for an online file reached through a UIContext, and
        /// only when both a helper and an auth token are available. Each missing piece makes it
        /// return silently.
        /// </summary>
        public void UpdateInvoiceFinanceState()
        {
            var invoiceFinanceServiceHelper = InvoiceFinanceServiceHelper.Create();
            if (invoiceFinanceServiceHelper == null) { return; }

            if (!(GetNewMdiParentContext() is UIContext uiContext) 
                || !uiContext.IsOnlineFile) { return; }

            var token = GetAuthToken(uiContext);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            invoiceFinanceServiceHelper.UpdateInvoiceFinanceState(uiContext, uiContext.CloudContext.MyUserId?.ToString(), token);
        }

        /// <summary>
        /// Looks up the token for the signed-in cloud user through the shared authenticator.
        /// </summary>
        private string GetAuthToken(IUIContext context)
        {
            IIdamAuthenticator idamAuthenticator = GetIdamAuthenticator(context);
            var authToken = idamAuthenticator.GetTokenInfo(context.CloudContext.MyUsername);
            return authToken;
        }

        /// <summary>
        /// Runs only when FlareHelper.FlareEnabled is true. If the task summary lists tasks, the
        /// user may open a browser at the configured app address. The address is built from the
        /// base, #/, the region code, the data file guid and the task action, separated by slashes.
        /// A null summary, which comes from a failed lookup, shows nothing.
        /// </summary>
        public void ShowEmployeeBenefitsTask()
        {
            if (!FlareHelper.FlareEnabled)
            {
                return;
            }
            var context = GetNewMdiParentContext();
            if (context != null)
            {
                IEmployeeBenefitsTaskSummary taskSummary = GetEmployeeBenefitsTaskSummary(context);
                if (taskSummary == null)
                {
                    return;
                }
                if (taskSummary.TaskCount > 0)
                {
                    if (_messageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.CommandCentre_EmployeeBenefits_MessageBody,
                            Languages.CommandCentre_EmployeeBenefits_MessageTitle,
                            MessageBoxAlertButtons.OKCancel, Languages.CommandCentre_EmployeeBenefits_MessageBoxOkButtonText,
                            "",
                            Languages.CommandCentre_EmployeeBenefits_MessageBoxCloseButtonText) == DialogResult.OK)
                    {
                        var regionCode = _uiViewPresenter.ProductProfile.ComplianceRegion.ToString();
                        var valneVikAppUrl = ConfigurationHelper.GetAppSettingStatic(_valnevikAppUrlSettingKey, _valnevikAppDefaultUrl);
                        var url = $"{valneVikAppUrl}#/{regionCode}/{context.CompanyLicence.DataFileGuid}/{taskSummary.TaskAction}";
                        using (var broswerUtility = new BrowserUtility())
                        {
                            broswerUtility.LaunchWebBrowser(url);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a thread-pool task that loads four feature settings through its own context and
        /// logs any failure. The call returns without waiting. The token only stops the task if
        /// cancellation is requested before the task starts.
        /// </summary>
        [Obsolete("Please do not use this method to pre-fetch feature flags, just check where its used. Caching is handled. This adds to open file times")]
        public void RetrieveFeatureSettings(CancellationToken cancellationToken)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var context = GetNewMdiParentContext())
                    {
                        context.RetrieveFeatureSettings(Features.AccountingBackup);
                        context.RetrieveFeatureSettings(Features.CommandCentreToDoList);
                        context.RetrieveFeatureSettings(Features.PayrollFunctionality);
                        context.RetrieveFeatureSettings(Features.LoadCardInTray);
                    }
                }
                catch (Exception ex)
                {
                    _logger.ErrorException("Failed to retrieve feature settings", ex);
                }
            }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Any failure, including the token lookup, is logged and returns null.
        /// </summary>
        private IEmployeeBenefitsTaskSummary GetEmployeeBenefitsTaskSummary(IUIContext context)
        {
            IEmployeeBenefitsTaskSummary taskSummary = null;
            try
            {
                var token = GetAuthToken(context);
                taskSummary = context.CreateService<IEmployeeBenefitsService>(false).GetEmployeeBenefitsTaskSummary(token, context.CloudContext.MyUserId?.ToString());
                               
            }
            catch (Exception ex)
            {
                _logger.ErrorException(ex);
            }

            return taskSummary;
        }

        /// <summary>
        /// The three restore helpers build on each other. Online restore is offered for online
        /// files. Offline options are disabled when online restore is offered and the file's
        /// preferences choose online backup; missing preferences count as no. Online restore is
        /// enabled when offline options are disabled and the current user's entitlement is anything
        /// other than No.
        /// </summary>
        private bool ShowOnlineRestoreOption(IUICompanyFile activeCompanyFile)
        {
            return activeCompanyFile.IsOnlineFile;
        }

        private bool DisableOfflineBackupRestoreOptions(bool showOnlineRestoreOption, IUICompanyFile activeCompanyFile)
        {
            bool useCloudBackup = activeCompanyFile.Preferences?.UseOnlineBackupRestore ?? false;

            return showOnlineRestoreOption && useCloudBackup;
        }

        private bool EnableOnlineRestoreOption(bool disableOfflineBackupRestoreOptions, IUICompanyFile activeCompanyFile)
        {
            bool hasEntitlement = false;

            if (activeCompanyFile.CurrentUser != null)
            {
                hasEntitlement = (activeCompanyFile.CurrentUser.HasEntitlement(
                                         SystemEntitlementId.CanRestoreBackupToCloud) != HasEntitlement.No);
            }

            return disableOfflineBackupRestoreOptions && hasEntitlement;
        }

        /// <summary>
        /// Returns false when no forms are open. Otherwise it shows a warning and returns true. The
        /// warning uses the multi-user wording when the licence allows more than one concurrent
        /// user.
        /// </summary>
        public bool HasFormsOpen()
        {
            if (!_uiViewPresenter.HasFormsOpen())
            {
                return false;
            }

            bool isMultiUserMode =
                _uiViewPresenter.ActiveCompanyFile.Licence.MaxConcurrentUsers > 1;
            IUIProductProfile productProfile = _uiViewPresenter.ProductProfile;
            string warningMessage =
                isMultiUserMode ?
                    Languages.BackupRestore_WarningOpenWindowsMultiUser :
                    Languages.BackupRestore_WarningOpenWindowsSingleUser;
            MessageBoxAlert.Show(
                MessageBoxAlertType.Warning,
                string.Format(
                    warningMessage,
                    productProfile.ProductCode.GetLocalisedText(productProfile)
                ),
                MessageBoxAlertButtons.OK
            );
            return true;
        }

        /// <summary>
        /// Works like the backup step in CloseCompanyFile: it reuses one helper and points it at a
        /// new context before asking whether online backup and restore is enabled.
        /// </summary>
        public bool UseOnlineBackupRestore()
        {
            IUIContext mdiParentContext = GetNewMdiParentContext();
            if (_onlineBackupRestoreHelper == null)
            {
                _onlineBackupRestoreHelper = new OnlineBackupRestoreHelper(mdiParentContext);
            }
            else
            {
                _onlineBackupRestoreHelper.ResetContext(mdiParentContext);
            }

            return _onlineBackupRestoreHelper.IsOnlineBackupRestoreEnabled();
        }

        /// <summary>
        /// Checks the configured address before the active file, so a missing address is reported
        /// even when no file is open. Both failures throw ArgumentException.
        /// </summary>
        public (string appConnectionsBaseUrl, Guid dataFileId) GetAppConnectionsData()
        {
            ValidateAppConnectionsConfiguration();
            ValidateActiveCompanyFile();
            return (
                _uiApplication.HuxleyConfigurationSettings.AppConnectionsUrl,
                _uiViewPresenter.ActiveCompanyFile.GetDataFileGuid()
            );
        }

        private void ValidateAppConnectionsConfiguration()
        {
            if (string.IsNullOrEmpty(_uiApplication.HuxleyConfigurationSettings.AppConnectionsUrl))
            {
                throw new ArgumentException("AppConnections base URL is not configured.");
            }
        }

        private void ValidateActiveCompanyFile()
        {
            if (_uiViewPresenter.ActiveCompanyFile == null)
            {
                throw new ArgumentException("No company file is currently open.");
            }

            if (_uiViewPresenter.ActiveCompanyFile.GetDataFileGuid() == Guid.Empty)
            {
                throw new ArgumentException("The company file has an invalid data file identifier.");
            }
        }

        /// <summary>
        /// True only for a user with exactly one role whose system roles include Restricted. A null
        /// user gives false.
        /// </summary>
        public bool UserHasRestrictedAccess(IUser currentUser)
        {
            if (currentUser == null)
                return false;
            return currentUser.RoleIds.Count == 1 &&
                   currentUser.SystemRoles.Contains(SystemRoleId.Restricted);
        }
    }
}
