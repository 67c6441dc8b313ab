/*
 * Drives a library browser screen that lists company files from the online library, a local
 * library or network servers, and turns the user's selection into a browser result. Initialisation
 * reads a positional parameter array, selects the online library and runs a first load. Each load
 * asks the factory for a library, picks a default server and fetches items asynchronously, with
 * results applied on the scheduler captured at construction. Loads started through
 * GetLibraryItems, UpdateLibraryItems or a folder expansion first cancel the previous token
 * source, so stale continuations do not touch the model. For the online library a Windows Forms
 * timer polls while any file is upgrading and refreshes the list when upgrading ends. Other
 * members manage cached network servers, cloud sign-in, import helpers and version sorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Conversion.VersionUpgrade;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.ValidationRules.CompanyFile;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Collaboration;
using VALNEVIK.Huxley.UI.Model.Facades.Library;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities.Configuration;
using VALNEVIK.Huxley.Utilities.Server;
using UnistoreAccessor = VALNEVIK.Huxley.Utilities.UnistoreAccessor;
using VALNEVIK.Huxley.Utilities.IdamHelpers;
using VALNEVIK.Huxley.Utilities.Idam;
using VALNEVIK.Huxley.Utilities.Context;
using Huxley.Core.Services.Idam.V3_0_0;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Exceptions;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.VersionIndependent.Utilities.App.VersionManagement;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using VALNEVIK.Huxley.VersionIndependent.Utilities;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Helpers.CompanyFileService;
using VALNEVIK.Huxley.UI.Framework.Utilities.FileMetadata;
using Timer = System.Windows.Forms.Timer;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public partial class LibraryBrowserController : BaseController
    {
        /// <summary>
        /// The library the factory picked for the selected library kind. It is replaced on every
        /// GetLibraryItems call, and all item, import and existence operations go through it, so
        /// they need a prior load.
        /// </summary>
        private ILibrary _library;
        /// <summary>
        /// Created lazily by CloudSignOn and holds the sign-in form values that SaveUserRecord and
        /// ValidateCloudSignOn read.
        /// </summary>
        private UICloudSignOn _uiCloudSignOn;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cloud path of a company file known to be upgrading, taken from the initialisation
        /// parameters. The upgrade poller compares items against it case-insensitively. It clears
        /// the path and refreshes the list once that file shows Active, or once no file is
        /// upgrading.
        /// </summary>
        private string _lastUpgradingCompanyFileId;
        /// <summary>
        /// Static, so one lock guards timer creation, start and stop across every controller
        /// instance, not just this one.
        /// </summary>
        private static readonly object TimerLock = new object();

        /// <summary>
        /// Captured at construction. Load continuations run on it, so model updates happen on the
        /// thread that built the controller.
        /// </summary>
        private readonly TaskScheduler _uiTaskScheduler;
        private readonly UILibraryBrowser _model;
        private readonly ILibraryFactory _libraryFactory;
        /// <summary>
        /// Replaced by CreateNewCancellationToken before each load. Continuations registered with
        /// the old token are cancelled if they have not started, which is how superseded results
        /// are dropped.
        /// </summary>
        private CancellationTokenSource _getLibraryItemsTokenSource = new CancellationTokenSource();
        private readonly VALNEVIK.Huxley.UI.Utilities.IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Filled lazily from the server cache by MyNetworkServers and then kept in memory. Every
        /// add, edit and removal writes the whole list back to the cache.
        /// </summary>
        private IList<UILibraryServerAddress> _myNetworkServers;
        /// <summary>
        /// Set only when the fourth initialisation parameter is an IUIApplication.
        /// GetCompanyFileVersionAndComplianceRegion uses it to create the company file service
        /// helper.
        /// </summary>
        private IUIApplication _application;
        /// <summary>
        /// One-shot flag. It is set when library maintenance reports true, and the next
        /// MyLocalLibrary context creation consumes and clears it, so exactly one later load
        /// refreshes the cache.
        /// </summary>
        private bool _forceRefreshMyLibraryCache;
        /// <summary>
        /// Set from the second or third initialisation parameter. HasCloudAccess is true only when
        /// this equals AllowOnline; without such a parameter the enum's default value applies.
        /// </summary>
        private LibraryBrowserAllowOnlineState _allowOnlineState;
        private readonly IValnevikPortalSettingsHelper _portalSettingsHelper;
        private readonly ICommunicationExceptionHandler _communicationExceptionHandler;
        private IIdamAuthenticator _idamAuthenticator;

        /// <summary>
        /// Time interval used to check for online upgrade progress
        /// </summary>
        public int DefaultTimerInterval = 10000;

        /// <summary>
        /// Timer used to check for online upgrade progress
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Set from a bool second initialisation parameter. When true and MyLocalLibrary is
        /// selected, the factory is asked for a service-backed library, and IsLocalServerRunning
        /// only requires the locator and library servers.
        /// </summary>
        private bool _shouldUseLibraryServiceAsItemsSource;
        

        #region Construction

        /// <summary>
        /// Chains to the factory overload with a new LibraryFactory. That overload calls
        /// TaskScheduler.FromCurrentSynchronizationContext, which throws InvalidOperationException
        /// when the thread has no synchronisation context, so construction belongs on a thread that
        /// has one, such as the UI thread.
        /// </summary>
        public LibraryBrowserController()
            : this(
                new LibraryFactory()
                )
        {
        }

        /// <summary>
        /// Supplies concrete collaborators for everything except the IDAM authenticator and the
        /// model. The null authenticator is built later by the IdamAuthenticator property, and the
        /// null model makes the main constructor create a fresh UILibraryBrowser.
        /// </summary>
        internal LibraryBrowserController(ILibraryFactory libraryFactory)
            : this(
                libraryFactory,
                new Utilities.MessageBoxAlert(),
                TaskScheduler.FromCurrentSynchronizationContext(),
                new ValnevikPortalSettingsHelper(),
                new CommunicationExceptionHandler(),
                null,
                null
                )
        {
        }

        /// <summary>
        /// Main constructor. Only the library factory is checked for null; the other collaborators
        /// are stored exactly as given.
        /// </summary>
        internal LibraryBrowserController(ILibraryFactory libraryFactory,
            IMessageBoxAlert messageBoxAlert,
            TaskScheduler uiTaskScheduler,
            IValnevikPortalSettingsHelper portalSettingsHelper,
            ICommunicationExceptionHandler communicationExceptionHandler,
            IIdamAuthenticator idamAuthenticator,
            UILibraryBrowser model = null)
        {
            if (libraryFactory == null) { throw new ArgumentNullException("libraryFactory"); }
            _libraryFactory = libraryFactory;
            _uiTaskScheduler = uiTaskScheduler;
            _messageBoxAlert = messageBoxAlert;
            _communicationExceptionHandler = communicationExceptionHandler;
            _idamAuthenticator = idamAuthenticator;
            
            // An injected model is reused, otherwise a new one is created. In both cases the My
            // Computer entry starts hidden.
            _model = model ?? new UILibraryBrowser();
            _model.IsMyComputerVisible = false;
            _portalSettingsHelper = portalSettingsHelper;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Uses the injected authenticator if there is one. Otherwise it builds one on first access
        /// from the shared IdamClient and the current Context, so Context must already be assigned
        /// when sign-in is first used.
        /// </summary>
        private IIdamAuthenticator IdamAuthenticator => _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, Context));

        /// <summary>
        /// The as cast yields null instead of throwing when the base context is of another type.
        /// </summary>
        public new ILibraryBrowserContext Context
        {
            // Downcasted to ILibraryBrowserContext in order to provide access to ILibraryBrowserContext interface methods
            // The base context implements IContext, we need to keep this intact here so we can open the path to MyComputer and 
            // have the decorator injector be able to set the context
            get { return base.Context as ILibraryBrowserContext; }
        }
        public bool HasCloudAccess
        {
            get { return _allowOnlineState == LibraryBrowserAllowOnlineState.AllowOnline; }
        }

        public UICloudSignOn CloudSignOn
        {
            // Created on first read and then reused, so the form values carry across validation,
            // login and SaveUserRecord.
            get { return _uiCloudSignOn ?? (_uiCloudSignOn = new UICloudSignOn()); }
        }

        /// <summary>
        /// Validates the current sign-in values with the nested CloudValidator, creating the
        /// sign-in object first if needed.
        /// </summary>
        public ValidationState ValidateCloudSignOn()
        {
            return new CloudValidator().Validate(CloudSignOn);
        }

        /// <summary>
        /// Proxies the login flag held on Context. The online library context and the view
        /// preparation methods read it to choose between listing files and signing in.
        /// </summary>
        public bool IsLoggedIntoTheCloud
        {
            get { return Context.LoggedIntoCloud; }
            set { Context.LoggedIntoCloud = value; }
        }

        /// <summary>
        /// Persists whatever the CloudSignOn form currently holds.
        /// </summary>
        public void SaveUserRecord()
        {
            SaveUserRecord(CloudSignOn.UserName, CloudSignOn.Password, CloudSignOn.RememberMe);
        }

        /// <summary>
        /// Writes all three values onto the current user storage object before one save, so the
        /// save sees the complete set.
        /// </summary>
        public void SaveUserRecord(string userName, string password, bool rememberMe)
        {
            ValnevikUserStorage.Current.UserName = userName;
            ValnevikUserStorage.Current.Password = password;
            ValnevikUserStorage.Current.RememberMe = rememberMe;
            ValnevikUserStorage.Current.Save();
        }

        /// <summary>
        /// Removes the stored record through the same storage object that SaveUserRecord writes to.
        /// </summary>
        public void DeleteUserRecord()
        {
            ValnevikUserStorage.Current.Delete();
        }

        /// <summary>
        /// Opens a browser at the reset-password address that the portal settings give for this
        /// controller's compliance region.
        /// </summary>
        public void RedirectToResetPasswordSite()
        {
            _portalSettingsHelper.LaunchWebBrowser(this.ComplianceRegion, c => c.CloudResetPasswordUrl);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to login to the online services.
        /// </summary>
        /// <returns></returns>
        public bool LogIntoCloud(CompanyFileInformation companyFileInfo = null)
        {
            // Synchronous sign-in through the authenticator. The optional company file information
            // is passed on unchanged, and the authenticator's success flag is returned.
            return IdamAuthenticator.LogIn(companyFileInfo);
        }

        /// <summary>
        /// Method to login to the online services asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> LogIntoCloudAsync(CompanyFileInformation companyFileInfo = null, CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of LogIntoCloud. The token is handed to the authenticator
            // so a pending login can be abandoned.
            return await IdamAuthenticator.LogInAsync(companyFileInfo, cancellationToken);
        }

        public void CancelPendingLogin()
        {
            IdamAuthenticator.CancelPendingLogin();
        }

        /// <summary>
        /// Called before initialisation completes, so the handlers are attached before
        /// OnAfterInitializedController starts changing the model. Cleanup detaches the same three.
        /// </summary>
        private void SubscribeModelEventHandlers()
        {
            Model.SelectedLibraryChanged += Model_SelectedLibraryChanged;
            Model.SelectedServerChanged += Model_SelectedServerChanged;
            Model.LibraryItemsUpdated += Model_LibraryItemsUpdated;
        }

        private void Model_LibraryItemsUpdated(object sender, EventArgs e)
        {
            // Resets the selection to the model's default item whenever a new item list arrives,
            // so a reload does not keep a selection from the previous list.
            Model.SelectedLibraryItem = Model.DefaultLibraryItem;
        }

        #endregion

        #region Overrides

        public UILibraryBrowser Model => _model;

        protected override void OnBeforeInitializedController()
        {
            base.OnBeforeInitializedController();
            SubscribeModelEventHandlers();
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            
            // Hooked after base initialisation so that Context exists. The static handler lets
            // network faults of interest cancel the decorated call instead of continuing it.
            Context.OnDecoratorFaulting += Context_OnDecoratorFaulting;

            // Default to the Online library
            _model.SelectedLibrary = SelectedLibrary.Online;
            _model.IsOnlineProduct = Context.IsOnlineProduct;
            object[] parameters = EntInfo.Parameters;

            // The parameter array is positional. Index 0 must be the screen mode. Index 1 may be a
            // bool item-source flag, an allow-online state or a default item pattern. Index 2 may
            // be an allow-online state, index 3 the application, index 4 a library kind and index
            // 5 an upgrading file's cloud path. An array without a leading screen mode is rejected
            // here.
            if (parameters == null || !parameters.Any() || !(parameters.First() is LibraryBrowserActionParameter))
            {
                throw new ArgumentException("EntInfo.Parameters");
            }

            // Deferred so it runs after the optional parameters are read. It sets the screen mode
            // and default item pattern, then calls the library-changed handler directly to perform
            // the first load.
            Action showViewAction = () =>
            {
                Model.ScreenMode = (LibraryBrowserActionParameter)parameters.First();
                // The default item pattern is taken only when the second parameter is a
                // UILibraryItem; a bool or allow-online state at that index makes the as cast
                // yield null.
                Model.DefaultLibraryItemPattern = parameters.Skip(1).FirstOrDefault() as UILibraryItem;
                Model_SelectedLibraryChanged(null, EventArgs.Empty);
            };

            int paramCount = parameters.Count();
            Logger.Information("OnAfterInitializedController(): EntInfo has {0} parameters", paramCount);
            
            // With only the screen mode, the flags keep their defaults: no service item source,
            // the default allow-online state and no application.
            if (paramCount <= 1)
            {
                // First is the ScreenMode param
                showViewAction();
                return;
            }

            if ((paramCount >= 2) && (parameters[1] is bool))
            {
                _shouldUseLibraryServiceAsItemsSource = (bool)parameters[1];
            }

            // Index 1 cannot hold both a bool and an allow-online state, so at most one of these
            // two checks matches. If indexes 1 and 2 both hold allow-online states, index 2 wins.
            if ((paramCount >= 2) && (parameters[1] is LibraryBrowserAllowOnlineState))
            {
                _allowOnlineState = (LibraryBrowserAllowOnlineState)parameters[1];
            }

            if ((paramCount >= 3) && (parameters[2] is LibraryBrowserAllowOnlineState))
            {
                _allowOnlineState = (LibraryBrowserAllowOnlineState)parameters[2];
            }

            if ((paramCount >= 4) && (parameters[3] is IUIApplication))
            {
                _application = (IUIApplication)parameters[3];
            }

            if ((paramCount >= 5) && (parameters[4] is SelectedLibrary))
            {
                // The upgrading file path is read only when index 4 holds a library kind. A blank
                // string is ignored, leaving no file to watch.
                if ((paramCount >= 6) && (parameters[5] is string) && !string.IsNullOrWhiteSpace((string)parameters[5]))
                {
                    Logger.Information("OnAfterInitializedController(): Initialised with upgradingCompanyFileUri = '{0}'", parameters[5]);
                    _lastUpgradingCompanyFileId = (string) parameters[5];
                }

                // The requested library is ignored; the Online library is always listed first
                _model.SelectedLibrary = SelectedLibrary.Online;
            }

            showViewAction();
        }

        /// <summary>
        /// For exceptions that NetworkOperationExceptionProcessor deems of interest, sets the
        /// continuation to Cancel and cancels the event. Any other fault is left for the context to
        /// handle.
        /// </summary>
        private static void Context_OnDecoratorFaulting(object sender, DecoratorFaultingArgs e)
        {
            if (!NetworkOperationExceptionProcessor.ExceptionIsOfInterest(e.FaultArgs.Exception)) { return; }
            e.FaultArgs.ContinuationAction = DecoratorFaultContinuationAction.Cancel;
            e.Cancel = true;
        }

        /// <summary>
        /// Detaches exactly the handlers attached during initialisation before base cleanup. The
        /// null checks let cleanup run on a partly initialised controller.
        /// </summary>
        protected override void Cleanup()
        {
            if (Context != null)
            {
                Context.OnDecoratorFaulting -= Context_OnDecoratorFaulting;
            }
            if (Model != null)
            {
                Model.SelectedLibraryChanged -= Model_SelectedLibraryChanged;
                Model.SelectedServerChanged -= Model_SelectedServerChanged;
                Model.LibraryItemsUpdated -= Model_LibraryItemsUpdated;
            }
            base.Cleanup();
        }

        #endregion

        #region Library Item Methods

        /// <summary>
        /// Reloads the library items every time the source library changes
        /// </summary>
        public void Model_SelectedLibraryChanged(object sender, EventArgs e)
        {
            GetLibraryItems();
        }

        /// <summary>
        /// Swaps in an external timer after stopping and disposing any current one, and applies
        /// DefaultTimerInterval. The timer is not started here.
        /// </summary>
        public void SetOnlineUpgradeTimer(Timer timer)
        {
            StopTimerIfNecessary();
            _timer = timer;
            _timer.Interval = DefaultTimerInterval;
        }

        /// <summary>
        /// Cancels pending loads, gets the library for the selected kind from the factory, runs the
        /// online upgrade check, then picks the default server. For non-online libraries the item
        /// list is loaded by UpdateLibraryItems, which Model_SelectedServerChanged calls.
        /// </summary>
        public void GetLibraryItems(ILibraryContext libraryCtx = null)
        {
            CreateNewCancellationToken();

            // If the My Local Library is not located on the default local path and is being started, we must use the service to get the items.
            bool shouldUseLibraryServiceAsItemSource = (Model.SelectedLibrary == SelectedLibrary.MyLocalLibrary)
                && _shouldUseLibraryServiceAsItemsSource;

            // The service flag is honoured only for MyLocalLibrary. For Online or NetworkServer it
            // is passed as false even when the initialisation flag is true.
            _library = _libraryFactory.GetLibrary(Model.SelectedLibrary, Context, shouldUseLibraryServiceAsItemSource);

            // For online library we need to check whether we have an upgrading file and start the progress update timer
            StartUpgradingOnlineFileTimerIfNecessary(libraryCtx);

            Model.SelectedServer = GetDefaultServer();
        }

        // For online library we need to check whether we have an upgrading file and start the progress update timer
        private void StartUpgradingOnlineFileTimerIfNecessary(ILibraryContext libraryCtx = null)
        {
            // Stops and disposes any running timer first, so each call starts with no timer, and
            // returns at once for a non-online library. Online items are fetched synchronously on
            // the calling thread. If none is upgrading, the timer stays off, and a watched path
            // causes one list refresh before it is cleared. Otherwise a timer is created, given a
            // tick handler and started. Exceptions are logged and rethrown.
            Logger.Information("Entering StartUpgradingOnlineFileTimerIfNecessary(): _lastUpgradingCompanyFileId='{0}'", _lastUpgradingCompanyFileId);

            try
            {
                StopTimerIfNecessary();    // Stop any existing timer

                if (!(_library is OnlineLibrary))
                {
                    Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): Not Online Library; returning not starting timer");
                    return;
                }

                // Uses the caller's context when one is given, otherwise a fresh online context
                // built from the current login flag.
                IList<UILibraryItem> libraryItems = _library.GetLibraryItems(libraryCtx ?? CreateLibraryContext(false));
                Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): {0} UILibraryItems retreived",
                    libraryItems.Count());

                // For example, items with statuses Active, Upgrading and Upgrading give a count of
                // 2, so polling starts; all Active gives 0, and the method returns without a
                // timer.
                int upgradingCompanyFiles = libraryItems.Count(a => a.CompanyFileStatus == CompanyFileStatus.Upgrading);
                if (upgradingCompanyFiles == 0)
                {
                    if (!string.IsNullOrWhiteSpace(_lastUpgradingCompanyFileId))
                    {
                        Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): No Library Items Upgrading - but refreshing the list as !String.IsNullOrWhiteSpace(_lastUpgradingCompanyFileId)");
                        _lastUpgradingCompanyFileId = null;
                        Model.LibraryItems = libraryItems;
                    }
                    else
                    {
                        Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): No Library Items Upgrading; returning, not starting timer");
                    }
                    return;
                }

                Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): There are {0} Library Items Upgrading; continuing", upgradingCompanyFiles);

                // Creates a timer only if the field is empty. Because StopTimerIfNecessary has
                // just cleared it, a new timer with the default interval is normally created here.
                lock (TimerLock)
                {
                    if (_timer == null)
                    {
                        Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): Creating a new Timer instance");
                        _timer = new Timer() {Interval = DefaultTimerInterval};
                    }
                }

                // Each tick reruns the synchronous fetch. While files are still upgrading, the
                // list is refreshed only when the watched path now shows Active, and the path is
                // cleared so that refresh happens once. Once no file is upgrading, the timer stops
                // and the final list is shown. A HuxleyUIException stops polling; other exceptions
                // are not caught here.
                _timer.Tick += (sender, args) =>
                {
                    // Guards against a tick arriving after StopTimerIfNecessary has cleared the
                    // field.
                    if (_timer == null)
                    {
                        Logger.Information("StartUpgradingOnlineFileTimerIfNecessary()._timer.Tick(): Timer was stopped; doing nothing");
                        return;
                    }

                    // Get the list of files again and display for progress update
                    try
                    {
                        IList<UILibraryItem> items = _library.GetLibraryItems(CreateLibraryContext(false));
                        int upgradingCompanyFilesCount =
                            items.Count(a => a.CompanyFileStatus == CompanyFileStatus.Upgrading);
                        if (upgradingCompanyFilesCount > 0)
                        {
                            Logger.Information(
                                "StartUpgradingOnlineFileTimerIfNecessary()._timer.Tick(): There are {0} files with Status = Upgrading",
                                upgradingCompanyFilesCount);
                            // For example, a watched path "CloudA" matching an item "clouda" that
                            // is now Active, while another file is still Upgrading, refreshes the
                            // list and clears the path; the timer keeps running for the other
                            // file.
                            if (!string.IsNullOrWhiteSpace(_lastUpgradingCompanyFileId) && items
                                    .Any(a =>
                                        string.Equals(a.CloudPath, _lastUpgradingCompanyFileId,
                                            StringComparison.InvariantCultureIgnoreCase) &&
                                        a.CompanyFileStatus == CompanyFileStatus.Active))
                            {

                                Logger.Information(
                                    "StartUpgradingOnlineFileTimerIfNecessary()._timer.Tick(): ... but '{0}' has Status = Active - refreshing the list",
                                    _lastUpgradingCompanyFileId);

                                _lastUpgradingCompanyFileId = null;
                                Model.LibraryItems = items;
                            }
                        }
                        else
                        {
                            StopTimerIfNecessary();
                            Logger.Information(
                                "StartUpgradingOnlineFileTimerIfNecessary()._timer.Tick(): No more upgrading files - refreshing the list");
                            Model.LibraryItems = items;
                        }
                    }
                    catch (HuxleyUIException ex)
                    {
                        Logger.Information(
                            "StartUpgradingOnlineFileTimerIfNecessary()._timer.Tick(): HuxleyUIException caught; Message='{0}', Detail='{1}'",
                            ex.Message, ex);
                        StopTimerIfNecessary();
                    }
                };

                // Starts the timer under the lock and only if the field is still set, so a stop on
                // another path between creation and this point leaves nothing running.
                lock (TimerLock)
                {
                    if (_timer != null)
                    {
                        Logger.Information("StartUpgradingOnlineFileTimerIfNecessary(): Starting the Timer");
                        _timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at information level and rethrown with the original stack, so
                // GetLibraryItems and the load continuation still see the failure.
                Logger.Information(
                    "StartUpgradingOnlineFileTimerIfNecessary(): Exception Caught; Message='{0}', Detail='{1}'",
                    ex.Message, ex);
                throw;
            }
            finally
            {
                Logger.Information("Leaving StartUpgradingOnlineFileTimerIfNecessary()");
            }
        }

        /// <summary>
        /// Stops, disposes and clears the timer under the static lock. With no timer it does
        /// nothing, so every path can call it freely.
        /// </summary>
        public void StopTimerIfNecessary()
        {
            lock (TimerLock)
            {
                if (_timer == null) { return; }
                Logger.Information("StopTimerIfNecessary(): Stopping the Timer");
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Cancels the existing task and creates a new token for the next item
        /// </summary>
        private void CreateNewCancellationToken()
        {
            // Skips cancelling a source that is already cancelled, then replaces it. Continuations
            // registered with the old token that have not started are cancelled.
            if (!_getLibraryItemsTokenSource.IsCancellationRequested)
            {
                _getLibraryItemsTokenSource.Cancel();
            }
            _getLibraryItemsTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// When the library service supplies items, only the locator and library servers need to be
        /// up; otherwise the full set of local servers must be running.
        /// </summary>
        private bool IsLocalServerRunning{ get {
            return _shouldUseLibraryServiceAsItemsSource ? 
                                Context.AreLocatorAndLibraryServersRunning :
                                Context.AreCompleteSetOfLocalServersRunning; } }

        /// <summary>
        /// Default server depends on the library being browsed
        /// </summary>
        private UILibraryServerAddress GetDefaultServer()
        {
            // Online uses a placeholder named after My Computer. MyLocalLibrary uses the same
            // placeholder when local servers are down and the real local server otherwise.
            // NetworkServer picks the cached server whose name sorts first, or null when none is
            // cached, which UpdateLibraryItems turns into an empty list. Any other kind throws
            // NotSupportedException.
            switch (Model.SelectedLibrary)
            {
                case SelectedLibrary.Online:
                    return new UILibraryServerAddress { Name = Languages.LibraryBrowser_MyComputer };
                case SelectedLibrary.MyLocalLibrary:
                    if (IsLocalServerRunning == false)
                    {
                        return new UILibraryServerAddress{Name = Languages.LibraryBrowser_MyComputer};
                    }
                    else
                    {
                        return MyComputerLibrary.GetLocalServer();
                    }
                case SelectedLibrary.NetworkServer:
                    return MyNetworkServers
                        .OrderBy(x => x.Name)
                        .FirstOrDefault();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Reloads from cached data when the server changes. A cache refresh happens only after an
        /// import or a user-requested refresh.
        /// </summary>
        private void Model_SelectedServerChanged(object sender, EventArgs e)
        {
            UpdateLibraryItems(refreshCache:false);
        }

        #endregion

        #region Service Accessors (My Network)

        public IList<UILibraryServerAddress> MyNetworkServers
        {
            get
            {
                // Reads the cache once per controller; later edits go through the in-memory list.
                if (_myNetworkServers == null)
                {
                    _myNetworkServers = LibraryServerListHelper.GetServersFromCache();
                }

                // Runs on every read, so even a plain lookup keeps the model's network flag in
                // step with the list, including after removals.
                Model.HasNetworkServers = _myNetworkServers.Any();
                return _myNetworkServers;
            }
        }

        /// <summary>
        /// Appends without a duplicate check, writes the whole list to the cache, then makes the
        /// new server the selection.
        /// </summary>
        public void AddServer(UILibraryServerAddress serverAddress)
        {
            MyNetworkServers.Add(serverAddress);
            LibraryServerListHelper.SetServersToCache(MyNetworkServers);
            Model.SelectedServer = serverAddress;
        }

        /// <summary>
        /// Edits the existing object in place rather than replacing it, so the same instance stays
        /// in the list and in any current selection. A server the list does not contain is ignored,
        /// and nothing is saved.
        /// </summary>
        public void UpdateServer(UILibraryServerAddress oldServerDetails, UILibraryServerAddress editedServerDetails)
        {

            if (!MyNetworkServers.Contains(oldServerDetails))
                return;

            oldServerDetails.Name = editedServerDetails.Name;
            oldServerDetails.Address = editedServerDetails.Address;
            oldServerDetails.Port = editedServerDetails.Port;

            LibraryServerListHelper.SetServersToCache(MyNetworkServers);
        }

        /// <summary>
        /// Persists the shortened list. The selection is cleared only when the list becomes empty;
        /// otherwise it is left as it is.
        /// </summary>
        public void RemoveServer(UILibraryServerAddress serverAddress)
        {
            MyNetworkServers.Remove(serverAddress);
            LibraryServerListHelper.SetServersToCache(MyNetworkServers);
            if (MyNetworkServers.Count == 0)
            {
                Model.SelectedServer = null;
            }
        }
        
        #endregion

        #region Library Operation Accessors

        /// <summary>
        /// Imports through the current library, then reloads with refreshCache true so the imported
        /// file appears even where listings are cached.
        /// </summary>
        public void DoImport(UILibraryServerAddress server, string sourceFileName, string folderName)
        {
            _library.DoImport(server, sourceFileName, folderName);
            UpdateLibraryItems(refreshCache: true);
        }


        /// <summary>
        /// Returns an earlier client's install folder for the file, or null. Files newer than
        /// 2026.4 get null at once. Otherwise the 2026.4 install is preferred, with the file's own
        /// version as fallback. For example, a 2025.10 file with no 2026.4 install looks for a
        /// 2025.10 install. Lookup failures are logged and yield null.
        /// </summary>
        public string GetPreviousVersionPath(string companyFileAbsolutePath)
        {
            var versionAndComplianceRegion = GetCompanyFileVersionAndComplianceRegion(companyFileAbsolutePath);
            if (versionAndComplianceRegion == null) { return null; }
            // Version compares major then minor, so 2026.5 returns null here, while 2026.4 and
            // 2025.12 continue.
            if (versionAndComplianceRegion.Item1 > new Version(2026, 4)) { return null; }

            // The region is passed to the install lookup as its integer enum value.
            var complianceRegion = (int)versionAndComplianceRegion.Item2;

             try
             {

                 var versionDetection = new VersionDetection();

                 // Try to find 2026.4 the maximum support version.
                 var maxPreviousVersionLocation = versionDetection.FindHuxleyClientInstallLocationByVersion(new Version(2026, 4), complianceRegion);
                 if (string.IsNullOrWhiteSpace(maxPreviousVersionLocation))
                 {
                     Logger.Error($"GetPreviousVersionPath(): Could not find 2026.4 client install location for file '{companyFileAbsolutePath}', complianceRegion = '{versionAndComplianceRegion.Item2}'.");
                 }
                 else
                 {
                     Logger.Information($"GetPreviousVersionPath(): Found 2026.4 client install location for file '{companyFileAbsolutePath}', complianceRegion = '{versionAndComplianceRegion.Item2}' at '{maxPreviousVersionLocation}'.");
                     return maxPreviousVersionLocation;
                 }

                 // Otherwise find the file's own version
                 var previousVersionLocation = versionDetection.FindHuxleyClientInstallLocationByVersion(versionAndComplianceRegion.Item1, complianceRegion);
                 if (!string.IsNullOrWhiteSpace(previousVersionLocation))
                 {
                    Logger.Information($"GetPreviousVersionPath(): Found previous version client install location for file '{companyFileAbsolutePath}', complianceRegion = '{versionAndComplianceRegion.Item2}' at '{previousVersionLocation}'.");
                    return previousVersionLocation;
                 }

                 return null;
             }
             catch (Exception ex)
             {
                 Logger.ErrorException($"GetPreviousVersionPath(): Exception occurred while finding 2026.4 client install location for file '{companyFileAbsolutePath}', complianceRegion = '{versionAndComplianceRegion.Item2}'.", ex);
                 return null;
             }
        }

        /// <summary>
        /// Reads the file's version and compliance region from its metadata. It returns null when
        /// the service helper cannot be created, when the file needs the SQL CE 4 upgrade first,
        /// when metadata is unavailable or when any field fails to parse. Exceptions, including a
        /// missing key from the dictionary indexer, are logged and also give null.
        /// </summary>
        private Tuple<Version, ComplianceRegion> GetCompanyFileVersionAndComplianceRegion(string companyFileAbsolutePath)
        {
            try
            {
                ICompanyFileServiceHelper companyFileServiceHelper = _application.CreateService<ICompanyFileServiceHelper>();
                if (companyFileServiceHelper == null)
                {
                    Logger.Error("GetPreviousVersionPath(): Could not create ICompanyFileServiceHelper.");
                    return null;
                }

                if (companyFileServiceHelper.IsUpgradeToSQLCE4Required(companyFileAbsolutePath))
                {
                    Logger.Warning("GetPreviousVersionPath(): Upgrade to SQL CE 4 is required for file '" + companyFileAbsolutePath + "'.");
                    return null;
                }

                // We only need the metadata for ComplianceRegion, MajorVersion and MinorVersion
                IDictionary<string, string> localCompanyFileMetaData =
                    GetLocalCompanyFileMetaData(companyFileAbsolutePath);
                if (localCompanyFileMetaData == null)
                {
                    Logger.Error("GetPreviousVersionPath(): Could not retrieve metadata for file '" + companyFileAbsolutePath + "'.");
                    return null;
                }

                ComplianceRegion complianceRegion;

                // This Enum.TryParse overload accepts a member name or a numeric string and
                // matches names case-sensitively.
                if (!Enum.TryParse(localCompanyFileMetaData["ComplianceRegion"],
                    out complianceRegion))
                {
                    Logger.Error(
                        "GetPreviousVersionPath(): Could not parse ComplianceRegion from metadata for file '" +
                        companyFileAbsolutePath + "'.");
                    return null;
                }

                // For example, MajorVersion "2025" and MinorVersion "10" give Version 2025.10,
                // while "2025a" fails TryParse and returns null.
                int majorVersion;
                if (!int.TryParse(localCompanyFileMetaData["MajorVersion"],
                    out majorVersion))
                {
                    Logger.Error(
                        "GetPreviousVersionPath(): Could not parse MajorVersion from metadata for file '" +
                        companyFileAbsolutePath + "'.");
                    return null;
                }

                int minorVersion;
                if (!int.TryParse(localCompanyFileMetaData["MinorVersion"],
                    out minorVersion))
                {
                    Logger.Error(
                        "GetPreviousVersionPath(): Could not parse MinorVersion from metadata for file '" +
                        companyFileAbsolutePath + "'.");
                    return null;
                }

                return new Tuple<Version, ComplianceRegion>(new Version(majorVersion, minorVersion), complianceRegion);
            }
            catch (Exception ex)
            {
                Logger.ErrorException(
                    "GetPreviousVersionPath(): Exception occurred while retrieving and parsing metadata for file '" +
                    companyFileAbsolutePath + "'", ex);
                return null;
            }
        }

        /// <summary>
        /// Wraps the metadata service so any failure becomes null, which the caller treats as
        /// missing metadata.
        /// </summary>
        private static IDictionary<string, string> GetLocalCompanyFileMetaData(string companyFileAbsolutePath)
        {
            try
            {
                var fileMetadataService = new FileMetadataService(false);
                return fileMetadataService.GetFileMetaData(companyFileAbsolutePath);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Failed to get local company file MetaData", ex);
                return null;
            }
        }

        /// <summary>
        /// Acts only while MyLocalLibrary is selected and backed by the MyLocalLibrary type.
        /// Otherwise it returns null rather than a completed task, so callers check for null before
        /// awaiting. A successful run replaces the folder's placeholder child with its real
        /// children.
        /// </summary>
        public Task AddMyLocalLibraryFolderChildren(string folderPath)
        {
            if (Model.SelectedLibrary == SelectedLibrary.MyLocalLibrary &&
                _library.LibraryType == typeof(MyLocalLibrary))
            {
                // Cancels other loads in progress, because the completion below replaces
                // Model.LibraryItems wholesale.
                CreateNewCancellationToken();
                var ctx = new LocalLibraryContext(Model.ScreenMode, folderPath, false);

                Model.IsBusyLoadingLibraryItems = true;
                // The continuation runs on the UI scheduler and is cancelled if a newer load
                // replaces the token first.
                return _library.GetLibraryItemsAsync(ctx, _getLibraryItemsTokenSource.Token)
                    .ContinueWith(t => { OnGetMyLocalLibraryFolderChildrenTaskCompleted(t, ctx); },
                        _getLibraryItemsTokenSource.Token, TaskContinuationOptions.NotOnCanceled,
                        _uiTaskScheduler);
            }

            return null;
        }

        /// <summary>
        /// Clears the busy flag. On success it rebuilds the list from every current item except the
        /// placeholder, whose path is DummyChildPath formatted with the folder path, followed by
        /// the loaded children. On failure or cancellation the list stays as it was.
        /// </summary>
        private void OnGetMyLocalLibraryFolderChildrenTaskCompleted(Task<IList<UILibraryItem>> task, LocalLibraryContext ctx)
        {
            Model.IsBusyLoadingLibraryItems = false;
            if (!(task.IsCanceled || task.IsFaulted))
            {
                var dummyPath = string.Format(MyLocalLibrary.DummyChildPath, ctx.FolderPath);
                var livr = new List<UILibraryItem>();
                Model.LibraryItems.Where(item => item.Path != dummyPath).ForEach(livr.Add);
                task.Result.ForEach(livr.Add);
                Model.LibraryItems = livr;
            }
            else
            {
                if (task.Exception != null)
                {
                    task.Exception.Flatten();
                }
            }
        }

        /// <summary>
        /// Cancels pending work, then either produces an empty list immediately for a non-online
        /// library with no server, or asks the library asynchronously with the new token. The busy
        /// flag is set before the continuation is attached. A superseded load's continuation is
        /// cancelled, and the newer load's continuation clears the flag.
        /// </summary>
        public Task UpdateLibraryItems(bool refreshCache = false)
        {
            CreateNewCancellationToken();
            Task<IList<UILibraryItem>> task;
            if (Model.SelectedLibrary != SelectedLibrary.Online &&
                Model.SelectedServer == null)
            {
                task = Task.Factory.StartNew<IList<UILibraryItem>>(() => { return new List<UILibraryItem>(); });
            }
            else
            {
                ILibraryContext ctx = CreateLibraryContext(refreshCache);
                task = _library.GetLibraryItemsAsync(ctx, _getLibraryItemsTokenSource.Token);
            }

            Model.IsBusyLoadingLibraryItems = true;
            return task.ContinueWith(OnGetLibraryItemsTaskCompleted
                                , _getLibraryItemsTokenSource.Token, TaskContinuationOptions.NotOnCanceled,
                                _uiTaskScheduler);
        }

        /// <summary>
        /// Runs on the UI scheduler. On success it marks the library reachable, clears the version
        /// mismatch flag, shows the items and starts background maintenance with the same token. On
        /// failure it marks the library unreachable and derives the mismatch flag from the first
        /// inner exception. In both cases the online upgrade check runs afterwards.
        /// </summary>
        private void OnGetLibraryItemsTaskCompleted(Task<IList<UILibraryItem>> task)
        {
            // TaskContinuationOptions.NotOnCanceled excludes cancelled antecedents, so this branch
            // is reached only if that contract does not hold.
            if (task.IsCanceled)
            {
                throw new InvalidOperationException("Should not get here if a previous task was cancelled.");
            }
            Model.IsBusyLoadingLibraryItems = false;
            if (!task.IsFaulted)
            {
                Model.CanConnectToLibrary = true;
                Model.VersionMismatch = false;
                Model.LibraryItems = task.Result;

                _library.PerformMaintenanceOnLibraryItemsAsync(task.Result, _getLibraryItemsTokenSource.Token)
                        .ContinueWith(OnPerformMaintenanceOnLibraryItemsCompleted
                                    , _getLibraryItemsTokenSource.Token, TaskContinuationOptions.NotOnCanceled, _uiTaskScheduler);
            }
            else
            {
                Model.CanConnectToLibrary = false;
                if (task.Exception != null)
                {
                    var taskError = task.Exception.Flatten();
                    // For example, any HuxleyVersionException, or a HuxleyApplicationException
                    // with code MismatchConnectionVersion, sets VersionMismatch true; any other
                    // exception leaves it false while CanConnectToLibrary is false.
                    Model.VersionMismatch = taskError.InnerException is HuxleyVersionException ||
                                            (taskError.InnerException is HuxleyApplicationException &&
                                             ((HuxleyApplicationException)taskError.InnerException).ExceptionCode ==
                                             ExceptionCodes.MismatchConnectionVersion);
                }
            }
            // For online library we need to check whether we have an upgrading file and start the progress update timer
            StartUpgradingOnlineFileTimerIfNecessary();
        }

        /// <summary>
        /// A maintenance result of true sets the one-shot refresh flag, and only the next
        /// MyLocalLibrary context clears it. Faults are flattened and otherwise dropped.
        /// </summary>
        private void OnPerformMaintenanceOnLibraryItemsCompleted(Task<bool> task)
        {
            if (task.IsCanceled)
            {
                return;
            }
            if (!task.IsFaulted)
            {
                _forceRefreshMyLibraryCache = _forceRefreshMyLibraryCache || task.Result;
            }
            else
            {
                if (task.Exception != null)
                {
                    task.Exception.Flatten();
                }
            }
        }

        /// <summary>
        /// The ILibraryContext has been refactored to include the type of servers that can be queried.
        /// Ideally we only want to expose access to servers of the same type, and not mix different server types.
        /// With the introduction of Local Library (Local Service instance migration) the _forceRefreshMyLibraryCache 
        /// is included to provide a one off update on the existing behaviour.
        /// This code should only run when initialising the LibraryBrowser or retrieving library items that we want to use
        /// the LocalLibraryContext flow.
        /// </summary>
        /// <param name="refreshCache"></param>
        /// <returns></returns>
        private ILibraryContext CreateLibraryContext(bool refreshCache)
        {
            // Online contexts carry only the login flag. Network contexts use the selected server
            // and the caller's refresh flag. MyLocalLibrary uses the basic local context with no
            // server when local servers are down and the service context otherwise, ORs in the
            // one-shot flag and then clears it. For example, refreshCache false with the flag set
            // gives one refreshing context, and the next call with false does not refresh.
            switch (Model.SelectedLibrary)
            {
                case SelectedLibrary.Online:
                    {
                        return new OnlineLibraryContext(IsLoggedIntoTheCloud);
                    }
                case SelectedLibrary.NetworkServer:
                    {
                        return new LocalOrNetworkLibraryContext(Model.ScreenMode, Model.SelectedServer, refreshCache);
                    }
                case SelectedLibrary.MyLocalLibrary:
                    {
                        ILibraryContext localCtx;
                        if (IsLocalServerRunning == false)
                        {
                            // We do not want to ping local service if it is not running. Use the basic impl.
                            localCtx = new LocalLibraryContext(Model.ScreenMode, null, refreshCache || _forceRefreshMyLibraryCache);
                        }
                        else
                        {
                            // Use the service
                            localCtx = new LocalOrNetworkLibraryContext(Model.ScreenMode, Model.SelectedServer, refreshCache || _forceRefreshMyLibraryCache);
                        }
                        _forceRefreshMyLibraryCache = false;
                        return localCtx;
                    }
                default:
                    throw new ArgumentException("Should not get here.");
            }
        }                                                  

        /// <summary>
        /// True only in the basic file-system mode, where MyLocalLibrary is selected and the
        /// required local servers are not running. With the servers running it reports false even
        /// though the local library is selected.
        /// </summary>
        public bool IsMyLocalLibrarySelected
        {
            get 
            {
                return Model.SelectedLibrary == SelectedLibrary.MyLocalLibrary &&
                       !IsLocalServerRunning;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the library returns items, then picks the Root entry.
        /// Online returns null. It reuses the current token without renewing it, and a list without
        /// a Root item makes First throw InvalidOperationException.
        /// </summary>
        public UILibraryItem GetLibraryItemsRoot()
        {
            if (Model.SelectedLibrary == SelectedLibrary.Online)
            {
                return null;
            }

            ILibraryContext ctx = CreateLibraryContext(false);

            var task = _library.GetLibraryItemsAsync(ctx, _getLibraryItemsTokenSource.Token); 
            task.Wait();
            var item = task.Result.First(t => t.Type == LibraryItemType.Root);

            return item;
        }

        public string GetImportSharePath(UILibraryServerAddress server)
        {
            return _library.GetImportSharePath(server);
        }

        /// <summary>
        /// A null item is never valid. In company file selection mode only company file items pass;
        /// in every other mode any item passes.
        /// </summary>
        public bool ValidateSelectedLibraryItem(UILibraryItem itemSelected)
        {
            if (itemSelected == null)
            {
                return false;
            }

            var browserMode = Model.ScreenMode;

            if (itemSelected.Type != LibraryItemType.CompanyFile
                && browserMode == LibraryBrowserActionParameter.SelectCompanyFile)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Online libraries check by cloud file name. Any HuxleyApplicationException returns false,
        /// and only ItemNotFound with showMessageOnNotExists asks the user whether to refresh.
        /// Other libraries check against the selected server and screen mode. Other exception types
        /// propagate.
        /// </summary>
        public bool CheckSelectedItemExists(UILibraryBrowserResult result, bool showMessageOnNotExists = false)
        {
            OnlineLibrary onlineLibrary = _library as OnlineLibrary;

            if (onlineLibrary != null)
            {
                try
                {
                    return onlineLibrary.CheckSelectedItemExistsOnline(result.FileName);
                }
                catch (HuxleyApplicationException ex)
                {
                    if ((ex.ExceptionCode == ExceptionCodes.ItemNotFound) && showMessageOnNotExists)
                    {
                        var msgResult = _messageBoxAlert.Show(MessageBoxAlertType.Question,
                            Languages.LibraryBrowser_OnlineCompanyFileCantBeOpenedMessage,
                            Languages.LibraryBrowser_OnlineCompanyFileCantBeOpenedTitle,
                            MessageBoxAlertButtons.OKCancel, Languages.MessageBoxAlert_Refresh, null,
                            Languages.MessageBoxAlert_Close);

                        // In this dialog OK is the button labelled Refresh. Choosing it reloads
                        // with the cache refreshed; the other button just closes.
                        if (msgResult == DialogResult.OK)
                        {
                            this.UpdateLibraryItems(true);
                        }
                    }
                    return false;
                }
            }
            else
            {
                return _library.CheckSelectedItemExists(Model.SelectedServer, Model.ScreenMode, result);
            }
        }

        /// <summary>
        /// Fills the localised template with "location" or "file" according to the screen mode;
        /// other modes throw NotSupportedException.
        /// </summary>
        public string GetItemNoLongerExistsMessage()
        {
            string itemType = Languages.LibraryBrowser_ItemNoLongerExists;

            switch (Model.ScreenMode)
            {
                case LibraryBrowserActionParameter.SelectServer:
                    return string.Format(itemType, "location");

                case LibraryBrowserActionParameter.SelectCompanyFile:
                    return string.Format(itemType, "file");

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Get list of valid destination type (Local and Network) for the specified file
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LibraryItemType> GetValidDestinationTypeForImportCompanyFile()
        {
            // The result is fixed and does not depend on any file.
            return new[] { LibraryItemType.Root, LibraryItemType.MyNetwork };
        }

        /// <summary>
        /// Get file import import confirmation message based on destination
        /// </summary>
        /// <param name="destinationServer"></param>
        /// <returns></returns>
        public string GetFileImportConfirmationMessage(UILibraryServerAddress destinationServer)
        {
            // The local wording is used when the basic local library is active or the destination
            // is the local server. Only a remote destination in other modes gets the network
            // message with the server name.
            if (!IsMyLocalLibrarySelected && (!MyComputerLibrary.CheckIsLocalServer(destinationServer)))
            {
                return string.Format(Languages.LibraryBrowser_MyNetwork_FileImportConfirmationMessage,
                    destinationServer.Name);
            }
            else
            {
                return Languages.LibraryBrowser_MyComputer_FileImportConfirmationMessage;
            }
        }

        /// <summary>
        ///  Get the destination of terminary file in the temporary destination folder
        /// </summary>
        /// <param name="destinationServer">destination server specified</param>
        /// <param name="fileName">the ternimary file's name</param>
        /// <returns></returns>
        public string ConstructImportTemporaryDestination(UILibraryServerAddress destinationServer, string fileName)
        {
            // Path.Combine returns fileName alone when fileName is rooted, so only relative names
            // land inside the share path.
            return System.IO.Path.Combine(GetImportSharePath(destinationServer), fileName);
        }

        protected override void Dispose(bool disposing)
        {
            // Keeps pending load continuations that have not started from running after disposal;
            // the check avoids cancelling twice.
            if (!_getLibraryItemsTokenSource.IsCancellationRequested)
            {
                _getLibraryItemsTokenSource.Cancel();
            }
            base.Dispose(disposing);
        }
        #endregion
        
        public string GetOnlineLibraryTooltip(UILibraryItem libraryItem)
        {
            // The builder starts with the company-name label, so the label and the name share the
            // first line. A second line is added only for Upgrading or Maintenance status.
            var tooltip = new System.Text.StringBuilder(Languages.LibraryBrowser_CompanyName);
            tooltip.AppendLine(libraryItem.CompanyName);

            if (libraryItem.CompanyFileStatus == CompanyFileStatus.Upgrading)
            {
                tooltip.AppendLine(Languages.LibraryBrowser_OnlineFileUpgrading);
            }
            else if (libraryItem.CompanyFileStatus == CompanyFileStatus.Maintenance)
            {
                tooltip.AppendLine(Languages.LibraryBrowser_OnlineFileIsInMaintenance);
            }

            return tooltip.ToString();
        }

        /// <summary>
        /// Stops the Timer if anything should happen, like someone cancels out of the view without selecting a file.
        /// </summary>
        public void OnViewClosing()
        {
            StopTimerIfNecessary();
        }

        /// <summary>
        /// Delegates straight to the online-file preparation, which handles the non-online
        /// libraries as well.
        /// </summary>
        public UILibraryBrowserResult PrepareViewCompanyFile(bool isOfflineFile, IUIViewPresenter uiViewPresenter)
        {
              return PrepareViewOnlineFile();
        }

        public Task<UILibraryBrowserResult> PrepareViewCompanyFileAsync(bool isOfflineFile,
            IUIViewPresenter uiViewPresenter, CancellationToken cancellationToken = default)
        {
            return PrepareViewOnlineFileAsync(cancellationToken);
        }

        /// <summary>
        /// Returns null when the user cannot proceed: the selected item no longer exists, or, in
        /// the sign-in path, login did not succeed. Online files that are missing get a message
        /// first. Non-online libraries skip the login check.
        /// </summary>
        private UILibraryBrowserResult PrepareViewOnlineFile()
        {
            UILibraryBrowserResult result;

            if (Model.SelectedLibrary == SelectedLibrary.Online)
            {
                if (!IsLoggedIntoTheCloud)
                {
                    return SignInToCloudAndPrepareViewOnlineFile();
                }
                else
                {
                    result = GetLibraryBrowserResult();
                    if (!CheckSelectedItemExists(result, true))
                    {
                        return null;
                    }
                }
            }
            else
            {
                result = GetLibraryBrowserResult();
                if (!CheckSelectedItemExists(result, true))
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors PrepareViewOnlineFile but awaits the asynchronous sign-in; the existence check
        /// itself still runs synchronously.
        /// </summary>
        private async Task<UILibraryBrowserResult> PrepareViewOnlineFileAsync(CancellationToken cancellationToken = default)
        {
            UILibraryBrowserResult result;

            if (Model.SelectedLibrary == SelectedLibrary.Online)
            {
                if (!IsLoggedIntoTheCloud)
                {
                    return await SignInToCloudAndPrepareViewOnlineFileAsync(cancellationToken);
                }
                else
                {
                    result = GetLibraryBrowserResult();
                    if (!CheckSelectedItemExists(result, true))
                    {
                        return null;
                    }
                }
            }
            else
            {
                result = GetLibraryBrowserResult();
                if (!CheckSelectedItemExists(result, true))
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the result from the current selection before login and wraps its file name for
        /// the authenticator. After login, a name that is not a cloud file yields an in-memory
        /// result with that name and the selected item's display name. For a cloud file it returns
        /// null unless login succeeded and the item still exists.
        /// </summary>
        private UILibraryBrowserResult SignInToCloudAndPrepareViewOnlineFile()
        {
            UILibraryBrowserResult result = GetLibraryBrowserResult();
            CompanyFileInformation cfi = new CompanyFileInformation() { CompanyFileName = result.FileName };
            EntityInfo ei = new EntityInfo(null, null, EditMode.Edit, new object[] { cfi });
            
            LogIntoCloud(cfi);
            cfi = (CompanyFileInformation)ei.Parameters[0];

            // If Online library is selected we will send the File Name and File Path
            if (!cfi.CompanyFileName.IsCloudFile())
            {
                // We are creating a fake UILibraryBrowserResult that will exist only
                // in memory because we discovered that the "cfi.CompanyFileName" is not
                // a cloud file
                return new UILibraryBrowserResult(null)
                {
                    FileName = cfi.CompanyFileName,
                    DisplayName = Model.SelectedLibraryItem?.Name
                };
            }
            else
            {
                if (!IsLoggedIntoTheCloud)
                {
                    return null;
                }
                else
                {
                    if (!CheckSelectedItemExists(result, true))
                    {
                        return null;
                    }
                    else
                    {
                        return result;
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same decisions as the synchronous version, with login awaited and the token
        /// passed to the authenticator.
        /// </summary>
        private async Task<UILibraryBrowserResult> SignInToCloudAndPrepareViewOnlineFileAsync(CancellationToken cancellationToken = default)
        {
            UILibraryBrowserResult result = GetLibraryBrowserResult();
            CompanyFileInformation cfi = new CompanyFileInformation() { CompanyFileName = result.FileName };
            EntityInfo ei = new EntityInfo(null, null, EditMode.Edit, new object[] { cfi });

            await LogIntoCloudAsync(cfi, cancellationToken);
            cfi = (CompanyFileInformation)ei.Parameters[0];

            // If Online library is selected we will send the File Name and File Path
            if (!cfi.CompanyFileName.IsCloudFile())
            {
                // We are creating a fake UILibraryBrowserResult that will exist only
                // in memory because we discovered that the "cfi.CompanyFileName" is not
                // a cloud file
                return new UILibraryBrowserResult(null)
                {
                    FileName = cfi.CompanyFileName,
                    DisplayName = Model.SelectedLibraryItem?.Name
                };
            }

            if (!IsLoggedIntoTheCloud)
            {
                return null;
            }

            if (!CheckSelectedItemExists(result, true))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Requires a selected item, and a selected server outside Online. Online yields an open
        /// action carrying the cloud path. The basic MyLocalLibrary with a loaded list yields a
        /// result named after the server, with a path relative to the root item; company file mode
        /// sets the file and display names, other modes the full path. Everything else gets the
        /// server name, address, port and item path, plus names and parent path in company file
        /// mode, or the service root path for the service-backed local library.
        /// </summary>
        public UILibraryBrowserResult GetLibraryBrowserResult()
        {
            UILibraryServerAddress selectedServer = Model.SelectedServer;
            UILibraryItem selectedItem = Model.SelectedLibraryItem;

            if (Model.SelectedLibrary == SelectedLibrary.Online)
            {
                return new UILibraryBrowserResultOnline(UILibraryBrowserResultOnlineAction.Open)
                {
                    FileName = selectedItem.CloudPath,
                    DisplayName = selectedItem.Name
                };
            }

            if (Model.SelectedLibrary == SelectedLibrary.MyLocalLibrary &&
                _library.LibraryType == typeof(MyLocalLibrary) &&
                Model.LibraryItems != null)
            {
                var result = new UILibraryBrowserResult(selectedServer.Name) { RelativePath = GetRelativePathInMyLocalLibrary(selectedItem.Path) };
                if (Model.ScreenMode == LibraryBrowserActionParameter.SelectCompanyFile)
                {
                    result.FileName = selectedItem.Path;
                    result.DisplayName = selectedItem.Name;
                }
                else
                {
                    result.FullPath = selectedItem.Path;
                }

                return result;
            }

            var libraryBrowserResult = new UILibraryBrowserResult(selectedServer.Name, selectedServer.Address,
                selectedServer.Port, selectedItem.Path);

            if (Model.ScreenMode == LibraryBrowserActionParameter.SelectCompanyFile)
            {
                libraryBrowserResult.FileName = selectedItem.Name;
                libraryBrowserResult.DisplayName = selectedItem.Name;
                libraryBrowserResult.RelativePath = selectedItem.ParentPath;
            }
            else
            {
                if (Model.SelectedLibrary == SelectedLibrary.MyLocalLibrary &&
                    _library.LibraryType == typeof(MyComputerLibrary) &&
                    _shouldUseLibraryServiceAsItemsSource)
                {
                    // Root path exaction is deferred to the client in this case.
                    libraryBrowserResult.FullPath = _library.GetLibraryService().GetServerRootpath();
                }
            }

            return libraryBrowserResult;
        }

        /// <summary>
        /// Strips the root item's path as a prefix: a root of "Lib" and a full path of "Lib/A/b"
        /// give "/A/b". Without a root item the result is empty. The full path must begin with the
        /// root path; a shorter path makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetRelativePathInMyLocalLibrary(string fullPath)
        {
            string relativePath = "";
            var root = Model.LibraryItems?.FirstOrDefault(item => item.Type == LibraryItemType.Root);
            if(root != null)
            {
                relativePath = fullPath.Substring(root.Path.Length);
            }
            return relativePath;
        }

        /// <summary>
        /// A communication failure on an online item gets the no-local-copy message and counts as
        /// handled. Everything else goes to NetworkOperationExceptionProcessor, and its result is
        /// returned.
        /// </summary>
        public bool HandleExceptionOnLibraryBrowserOkClicked(IUILibraryItem selectedItem,
                                                             Exception ex,
                                                             Action openOfflineCompanyFile)
        {
            if (_communicationExceptionHandler.IsCommunicationException(ex) && 
                selectedItem != null && 
                selectedItem.IsOnlineFile)
            {
                _communicationExceptionHandler.ShowMessageOnlineFileWithNoLocalCopy(_messageBoxAlert);
                return true;
            }

            return NetworkOperationExceptionProcessor.Process(ex, _messageBoxAlert, null);
        }

        /// <summary>
        /// This method is compare software version, improve the default sorting algorithm by the sorting logic inside.
        /// </summary>
        /// <param name="versionNode1"></param>
        /// <param name="versionNode2"></param>
        /// <returns></returns>
        public int SortingVersion(string versionNode1, string versionNode2)
        {
            // If either string is null or empty the default comparer decides: null sorts before
            // any string, and the empty string before any non-empty one.
            if (string.IsNullOrEmpty(versionNode1) || string.IsNullOrEmpty(versionNode2))
            {
                return Comparer.Default.Compare(versionNode1, versionNode2);
            }

            // Use user friendly sorting of number in version display
            string[] versionNodeStrArray1 = versionNode1.Split(new[] { '.' }).ToArray();
            string[] versionNodeStrArray2 = versionNode2.Split(new[] { '.' }).ToArray();

            // only compare common part, skip tail part
            for (int i = 0; i < Math.Min(versionNodeStrArray1.Length, versionNodeStrArray2.Length); i++)
            {
                int numberVersionNode1, numberVersionNode2;

                // TryParse leaves 0 for non-numeric parts, so a part that is literally "0" or is
                // text such as "beta" falls back to a culture-sensitive string comparison. For
                // example, "1.0" against "1.1" compares "0" and "1" as text and sorts "1.0" first.
                int.TryParse(versionNodeStrArray1[i], out numberVersionNode1);
                int.TryParse(versionNodeStrArray2[i], out numberVersionNode2);

                if (numberVersionNode1 == 0 || numberVersionNode2 == 0)
                {
                    int textComparison = Comparer.Default.Compare(versionNodeStrArray1[i], versionNodeStrArray2[i]);
                    if (textComparison != 0)
                    {
                        return textComparison;
                    }
                    continue;
                }

                // Numeric comparison gives natural order: "10.2" against "9.5" compares 10 with 9
                // and sorts 10.2 after, where text comparison would put "10" first.
                if (numberVersionNode1 != numberVersionNode2)
                {
                    return Comparer.Default.Compare(numberVersionNode1, numberVersionNode2);
                }
            }

            // When all shared parts are equal, the version with fewer parts sorts first, so "2.1"
            // comes before "2.1.3".
            return Comparer.Default.Compare(versionNodeStrArray1.Length, versionNodeStrArray2.Length);
        }

        /// <summary>
        /// Has no members of its own; the generic base class does the validation of the sign-in
        /// object.
        /// </summary>
        private class CloudValidator : BaseControllerBusinessObject<IUICloudSignOn, UICloudSignOn>
        {
        }
    }
}
