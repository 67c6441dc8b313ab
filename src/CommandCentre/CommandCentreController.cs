/*
 * Drives the command centre screen: it counts items for dashboard tiles (overdue bills and
 * invoices, unallocated bank transactions, in-tray documents) on thread-pool tasks, launches
 * reports and browser pages, fetches employee benefits data with an auth token, and decides which
 * secure invoicing or TapToPay prompt to show. Each tile count runs through TrackTileTask, which
 * times it and sends error and slow-load telemetry through trackers built by
 * _telemetryTrackerProvider. OnBeforeInitializedController must run before any tile count or
 * telemetry call, because it fills the date provider, report wrapper, browser utility and the
 * tracker that the lazy metrics collection reads. Each prompt first checks a per-data-file "do not
 * show" setting, and its dismiss button is built by GetDoNotShowAgainAction. The authentication,
 * secure invoicing and TapToPay helpers are created on first use and reused for the life of the
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Flare;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Controllers.AccrualAndDeferral;
using VALNEVIK.Huxley.UI.Controllers.Authorisation;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Utils.UserProperties;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Feature;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using static VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.BankFeedsNavigationUtility;
using Task = System.Threading.Tasks.Task;
// ReSharper disable VirtualMemberCallInConstructor

namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    /// <summary>
    /// One instance keeps its helpers, the metrics collection and the TapToPay shown flag across
    /// calls, so that state is per controller rather than per call.
    /// </summary>
    public class CommandCentreController : BaseController
    {
        /// <summary>
        /// Shared by all instances; used by the error paths that log and swallow, and by
        /// TrackTileTask before it rethrows.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Factory taking the version string and the telemetry-enabled flag; the Track methods
        /// below call it afresh on every send rather than reusing _telemetryTracker.
        /// </summary>
        private readonly Func<string, bool, VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.ITelemetryTracker> _telemetryTrackerProvider;
        /// <summary>
        /// Built once in OnBeforeInitializedController from the provider; its only use here is as
        /// the source of the metrics collection.
        /// </summary>
        private VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.ITelemetryTracker _telemetryTracker;
        /// <summary>
        /// The factory runs on the first Track call and reads _telemetryTracker and Context at that
        /// moment, so OnBeforeInitializedController must have run first; after that the same
        /// collection object is the starting point for every Track method.
        /// </summary>
        private Lazy<TrackableMetricsCollection> _metrics;
        /// <summary>
        /// This and the two helper fields below start null and are created by their Get methods on
        /// first use, then kept for the controller's lifetime.
        /// </summary>
        private IIdamAuthenticator _idamAuthenticator;
        private ISecureInvoicingHelper _secureInvoicingHelper;
        private ITapToPayHelper _tapToPayHelper;
        private IReportFactoryWrapper _reportFactoryWrapper;
        /// <summary>
        /// These three are filled in OnBeforeInitializedController from EntityInfo parameters 1 to
        /// 3 unless already set, and are handed back into new EntityInfo objects by
        /// CreateEntityInfo.
        /// </summary>
        private IDateTimeProvider _dateTimeProvider;
        private IBrowserUtility _browserUtility;
        /// <summary>
        /// Set after the TapToPay onboarding box is shown, so this controller shows it at most once
        /// even when the stored setting would still allow it.
        /// </summary>
        private bool _hasTapToPayOnboardingShown;
        /// <summary>
        /// Used to find the first active customer card; only the constructors assign it.
        /// </summary>
        internal CardLookupController CardLookupController { get; private set; }

        /// <summary>
        /// Casts the base context to the command-centre interface on every access; the cast throws
        /// if the base context is of another type.
        /// </summary>
        public new ICommandCenterContext Context => (ICommandCenterContext)base.Context;

        /// <summary>
        /// Public and replaceable. The default ignores any string that is not a well-formed
        /// absolute URI, so relative paths and empty strings open nothing.
        /// </summary>
        public Action<string> OpenUrlInDefaultBrowser = url =>
        {
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return;
            }

            // A new BrowserUtility is created and disposed on each call, separate from the
            // injected _browserUtility.
            using (var browserUtility = new BrowserUtility())
            {
                browserUtility.LaunchWebBrowser(url);
            }
        };

        /// <summary>
        /// Milliseconds; used both as the slow-load cutoff in TrackTileTask and as the polling
        /// budget in SetNewBadgeVisibility.
        /// </summary>
        private const int TileLoadTimeThreshold = 3000;
        
        /// <summary>
        /// User Property string
        /// </summary>
        private const string LastUsedCommandCenterTab = "LastUsedCommandCenterTab";

        /// <summary>
        /// Command centre controller constructor
        /// </summary>
        public CommandCentreController()
        {
            // The default constructor builds its own card lookup controller and a provider that
            // creates a concrete TelemetryTracker; the other constructor takes both from the
            // caller.
            CardLookupController = new CardLookupController();

            _telemetryTrackerProvider = (huxleyVersion, isTelemetryEnabled) => new VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TelemetryTracker(huxleyVersion, isTelemetryEnabled);

            // Only the factory is captured here; _telemetryTracker and Context are not read until
            // Value is first accessed.
            _metrics = new Lazy<TrackableMetricsCollection>(() => _telemetryTracker.CreateCollection(Context));
        }

        /// <summary>
        /// Command center controller constructor with dependancies injected
        /// </summary>
        /// <param name="_telemetryTrackerProvider"></param>
        /// <param name="cardLookupController"></param>
        public CommandCentreController(Func<string, bool, VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.ITelemetryTracker> _telemetryTrackerProvider, CardLookupController cardLookupController)
        {
            CardLookupController = cardLookupController;
            // The parameter has the same name as the field, so this. is needed to assign the field
            // instead of the parameter.
            this._telemetryTrackerProvider = _telemetryTrackerProvider;

            _metrics = new Lazy<TrackableMetricsCollection>(() => _telemetryTracker.CreateCollection(Context));
        }

        /// <summary>
        /// On initialization of controller used to establish the parameters for UI UX
        /// </summary>
        protected override void OnBeforeInitializedController()
        {
            // Base initialisation runs before the lines below read EntInfo and Context.
            base.OnBeforeInitializedController();
            // The ?? keeps any value already present, so a repeated initialisation keeps the first
            // objects; the indexes 1, 2 and 3 must match the positions CreateEntityInfo writes.
            _dateTimeProvider = _dateTimeProvider ?? EntInfo.GetParameter<IDateTimeProvider>(1);
            _reportFactoryWrapper = _reportFactoryWrapper ?? EntInfo.GetParameter<IReportFactoryWrapper>(2);
            _browserUtility = _browserUtility ?? EntInfo.GetParameter<IBrowserUtility>(3);
            // The tracker is built once from the cloud version and the config flag and is only
            // used for the metrics collection.
            _telemetryTracker = _telemetryTracker ?? _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled);
        }

        private EntityInfo CreateEntityInfo(CommandCentreTabType tabType)
        {
            // Copies the current entity type, id and mode, puts tabType at parameter 0 and the
            // date provider, report wrapper and browser utility at 1, 2 and 3, the layout
            // OnBeforeInitializedController reads back.
            return new EntityInfo(EntInfo.EntityType, EntInfo.Id, EntInfo.Mode, tabType, _dateTimeProvider, _reportFactoryWrapper, _browserUtility);
        }

        /// <summary>
        /// Reinitialise controller
        /// </summary>
        /// <param name="eInfo">Entity information</param>
        public override void ReinitializeController(EntityInfo eInfo)
        {
            // Only the tab type is taken from the incoming info; type, id, mode and the stored
            // services come from this controller, so those objects survive reinitialisation.
            base.ReinitializeController(CreateEntityInfo(eInfo.GetParameter<CommandCentreTabType>(0)));
        }

        /// <summary>
        /// Get the Payroll Settings
        /// </summary>
        /// <returns>Returns Payroll Settings Payload</returns>
        public IPayrollSettings GetPayrollSettings()
        {
            return Context.CreateService<IPayrollSettingsService>().GetPayrollSettings();
        }

        /// <summary>
        /// Launches the Super Rate Change Assistant
        /// </summary>
        public void LaunchSuperRateChangeAssistant()
        {
            SuperRateChangeAssistantUtility.LaunchSuperRateChangeAssistant(Presenter, Context);
        }

        /// <summary>
        /// Gets the last used command centre tab user property.
        /// </summary>
        /// <returns></returns>
        public CommandCentreTabType GetLastUsedCommandCenterTabUserProperty()
        {
            // Null means no value has been saved, and the result stays Unknown.
            var lastUsedCommandCenterTab = this.GetStringUserProperty(LastUsedCommandCenterTab);

            CommandCentreTabType commandCenterTabype = CommandCentreTabType.Unknown;

            if (lastUsedCommandCenterTab != null)
            {
                // Enum.TryParse is case-sensitive here; on a string that doesn't parse it writes
                // the enum's zero value into the variable, replacing Unknown unless Unknown is
                // zero. Numeric strings also parse, even outside the defined members.
                Enum.TryParse(lastUsedCommandCenterTab, out commandCenterTabype);
            }

            return commandCenterTabype;
        }

        /// <summary>
        /// Sets the last used command centre tab user property.
        /// </summary>
        public void SetLastUsedCommandCenterTabUserProperty(CommandCentreTabType tabType)
        {
            try
            {
                // A read-only controller skips the write; any exception from the write is logged
                // and swallowed, so saving the tab never throws to the caller.
                if (IsReadOnly)
                {
                    return;
                }

                this.SetStringUserProperty(LastUsedCommandCenterTab, tabType.ToString());
            }
            catch (Exception e)
            {
                Logger.ErrorException(e);
            }
        }

        /// <summary>
        /// Launch the Reconciliation report with the first account
        /// </summary>
        public void ViewReconciliationReport()
        {
            // Can be 0 when no postable account exists; the value is passed to the report
            // unchanged.
            var accountLookupId = GetFirstDetailAccountLookupId();
            // The account list holds the single id found above, and ASOFDATE is today's client
            // date passed through SetTimeForDateToFilter.
            var rfDataParameterCollection = new RFDataParameterCollection
            {
                { "Accounts", new List<int>() { accountLookupId } },
                { "ASOFDATE", DateUtility.SetTimeForDateToFilter(VALNEVIK.Huxley.Utilities.DateUtility.TodayForClient())}
            };

            _reportFactoryWrapper.RunReport(ReportTypes.AccountReconciliationRequest, rfDataParameterCollection);

            // Tracked only after RunReport returns; if RunReport throws, no click is sent.
            TrackTileClick(TrackableMetricValue.CommandCentrePage.HomePage, TrackableMetricValue.CommandCentreTile.BankAccountsTile);
        }

        /// <summary>
        /// Gets a count of the number of overdue Bills with a due date within the last 12 months.
        /// </summary>
        /// <returns>null or an integer greater than zero representing the number of overdue bills.</returns>
        public async Task<object> GetOverdueBills()
        {
            // Transaction date (Due Date) late than - 12months

            var currentDate = _dateTimeProvider.GetCurrentDateTime().Date;
            // The service and date are resolved on the calling thread; only the query runs inside
            // Task.Run.
            var service = Context.InitializeService<IPresentationService>();
            // Counts events with Overdue above zero whose due date is strictly after today minus
            // twelve months and strictly before today, comparing dates only. Example: a bill due
            // yesterday counts, while one due today or exactly twelve months ago does not.
            int dueCount = await TrackTileTask(Task.Run(() => service.GetOpenPurchaseEvents().Count(x => x.Overdue > 0 && x.DueDate.Date > currentDate.AddMonths(-12) && x.DueDate.Date < currentDate))
                ,TrackableMetricValue.CommandCentrePage.Purchases
                ,TrackableMetricValue.CommandCentreTile.OverdueBillsTile);

            // Zero or below becomes null, so the tile gets nothing to show; otherwise the count is
            // returned boxed as an int.
            return dueCount <= 0 ? (int?)null : dueCount;
        }

        /// <summary>
        /// Finds the first postable detail account, as used by ViewReconciliationReport.
        /// </summary>
        /// <returns>Id of account is found, otherwise returns Zero.</returns>
        public int GetFirstDetailAccountLookupId()
        {
            // Among postable accounts, sorts by AccountType, then visible before hidden
            // (descending on a bool puts true first), then Identifier, and takes the first.
            IAccountLookup accountLookup = Context.InitializeService<IPresentationLookupService>()
                .GetDetailAccountLookups()
                .Where(a => a.IsPostable)
                .OrderBy(a => a.AccountType)
                .ThenByDescending(a => a.IsVisible)
                .ThenBy(a => a.Identifier)
                .FirstOrDefault();

            // 0 stands for no account found.
            return accountLookup?.Id ?? 0;
        }

        /// <summary>
        /// Counts unallocated bank-feed transactions over the last twelve months across bank feed
        /// accounts that are linked to an account, returning null when the total is zero.
        /// </summary>
        public async Task<object> GetUnallocatedTransactions()
        {
          // Both services and today's date are obtained before the background task starts.
          var bankFeedAccountService = Context.InitializeService<IBankFeedAccountService>();
          var bankInsightsService = Context.InitializeService<IPresentationBusinessInsightsService>();
          var currentDate = _dateTimeProvider.GetCurrentDateTime().Date;

            int totalUnallocatedCount = await TrackTileTask(Task.Run(() =>
            {
                var accountIds = new List<int>();
                // Feed accounts with no AccountId are dropped before the cast to int.
                accountIds = bankFeedAccountService.GetBankFeedAccounts().Where(acc => acc.AccountId != null).Select(acc => (int)acc.AccountId).ToList();
                int unallocatedCount = 0;
                // The insights service is only called when at least one id remains, with the range
                // today minus twelve months to today. Per-account counts are summed, e.g. {12: 3,
                // 15: 4} gives 7.
                if (accountIds.Any() == true)
                {
                    // fetching unallocated transactions count
                    Dictionary<int, int> unallocatedTransactionDict = bankInsightsService.GetUnallocatedTransactionCounts(currentDate.AddMonths(-12), currentDate, accountIds);
                    if (unallocatedTransactionDict.Any() == true)
                        unallocatedCount = unallocatedTransactionDict.Values.Sum();
                }
           return unallocatedCount;
            })
                ,TrackableMetricValue.CommandCentrePage.HomePage
                ,TrackableMetricValue.CommandCentreTile.UnallocatedTransactionsTile);

            // Same null-for-zero rule as the other tile counts.
            return totalUnallocatedCount <= 0 ? (int?)null : totalUnallocatedCount;
        }
        /// <summary>
        ///  Determines whether the Bank Feeds should show the Informational Window or the Setup Wizard, depending on file setup.
        /// </summary>
        public UIViewType BankFeedsWindowToLaunch()
        {
            // Calls the method imported through the using static directive for
            // BankFeedsNavigationUtility.
            return GetBankFeedsWindowToLaunch(Context);
        }

        /// <summary>
        /// Call the report browser
        /// </summary>
        /// <param name="reportType"></param>
        /// <param name="dataParams"></param>
        public void DisplayReport(ReportTypes reportType, RFDataParameterCollection dataParams = null)
        {
            // dataParams may be null and is passed through as is.
            _reportFactoryWrapper.RunReport(reportType, dataParams);
        }

        /// <summary>
        /// Inject message alert for keeping alerts decoupled from message boxes in unit testing scenario.
        /// </summary>
        /// <param name="messageBoxAlert"></param>
        public void InjectMessageBoxAlert(IMessageBoxAlert messageBoxAlert)
        {
            // Replaces the alert used through MsgBoxAlert; it takes effect for alerts shown after
            // this call.
            _messageBoxAlert = messageBoxAlert;
        }

        /// <summary>
        /// Creates a MessageBoxAlert on first use if none was injected.
        /// </summary>
        private IMessageBoxAlert MsgBoxAlert => _messageBoxAlert ?? (_messageBoxAlert = new MessageBoxAlert());

        private IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// Sets a badge flag through setAction. Outside Australia it sets false; when the feature
        /// setting is already known it sets the result at once; both paths return null rather than
        /// a Task, so callers must check before awaiting. Otherwise it returns a task that polls
        /// for the setting.
        /// </summary>
        public Task SetNewBadgeVisibility(Action<bool> setAction, Features feature, string featureSetting, CancellationTokenSource cancellationTokenSource)
        {
            if (ComplianceRegion != ComplianceRegion.Australia)
            {
                setAction(false);
                return null;
            }

            var featureEnabled = Context.GetBoolFeatureSetting(feature);

            if (featureEnabled.HasValue)
            {
                // The badge shows only when the feature is enabled and its named setting,
                // defaulting to false, is true.
                setAction(featureEnabled.Value && Context.GetBoolFeatureSetting(feature, featureSetting, false));
                return null;
            }

            // If the token is cancelled before the task starts, the delegate never runs and
            // setAction is not called on this path.
            return Task.Run(() =>
            {
                // Polls every 100 ms for at most TileLoadTimeThreshold ms: with 3000 that is 30
                // checks, after which the loop ends even if the setting is still unknown.
                var loadTimer = TileLoadTimeThreshold;
                // Context is read once, so the whole loop works with the same context object.
                var context = Context;

                do
                {
                    // The blocking wait holds a thread-pool thread for each 100 ms step.
                    Task.Delay(100).Wait();
                    loadTimer -= 100;

                    // Cancellation or a disposed context ends polling early; the final setAction
                    // still runs and gives false if the setting never became known or the context
                    // was disposed.
                    if (cancellationTokenSource.IsCancellationRequested || context.IsDisposed)
                    {
                        break;
                    }

                    featureEnabled = context.GetBoolFeatureSetting(feature);
                } while (!featureEnabled.HasValue && loadTimer > 0);

                // On this path setAction is called from the thread-pool thread, not the caller's
                // thread.
                setAction(featureEnabled.HasValue && featureEnabled.Value && !context.IsDisposed && context.GetBoolFeatureSetting(feature, featureSetting, false));
            }, cancellationTokenSource.Token)
                .ContinueWith(t =>
                {
                    // The continuation runs whether the task succeeded, faulted or was cancelled;
                    // reading t.Exception marks a fault as observed so it is not raised as
                    // unobserved, and the flattened result is discarded.
                    t.Exception?.Flatten();
                    
                }, TaskContinuationOptions.None);
        }

        public bool IsArlSingleSignOnEnabled => SsoServices.IsSsoFlowEnabled();

        public void TrackLendingHubAction(TrackableMetricValue.LendingHubAction action)
        {
            // Builds a new tracker for this call from the current version and telemetry flag.
            _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .TrackLendingHubFeatures(action);
        }

        /// <summary>
        /// Adds page information to a metrics collection and immediately sends it as a metrics on the collection to the telemetry endpoint
        /// </summary>
        /// <param name="page"></param>
        public void TrackTileRefreshClick(string page)
        {
            // Each Track method builds a fresh tracker through the provider, starts from the
            // shared lazy metrics collection, adds its fields and builds a tile metric under a
            // fixed name before sending.
            _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .Send(_metrics.Value
                    .IncludePage(page)
                    .BuildTile("ClickRefreshTiles"));
        }

        /// <summary>
        /// Adds page and tile information to a new metrics collections and then immediately sends it to the telemetry endpoint
        /// </summary>
        /// <param name="page"></param>
        /// <param name="tileName"></param>
        public void TrackTileClick(TrackableMetricValue.CommandCentrePage page, TrackableMetricValue.CommandCentreTile tileName)
        {
            // Sent under the name "TileName" with both page and tile.
            _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .Send(_metrics.Value
                    .IncludePage(page)
                    .IncludeTile(tileName)
                    .BuildTile("TileName"));
        }

        /// <summary>
        /// Sends tile load time information to the telemetry endpoint
        /// </summary>
        /// <param name="tileName"></param>
        /// <param name="loadTime"></param>
        public void TrackTileLoadTime(TrackableMetricValue.CommandCentreTile tileName, string loadTime)
        {
            // loadTime is the elapsed milliseconds as text, as passed by TrackTileTask.
            _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .Send(_metrics.Value
                    .IncludeTile(tileName)
                    .IncludeLoadingTime(loadTime)
                    .BuildTile("TileLoadTime"));
        }

        /// <summary>
        /// Sends a tile error to the telemetry endpoint and adds page and tile infomation to the new collection.
        /// </summary>
        /// <param name="tileName"></param>
        /// <param name="error">Exception that was triggered</param>
        public void TrackTileError(TrackableMetricValue.CommandCentrePage page, TrackableMetricValue.CommandCentreTile tileName, Exception error)
        {
            // Used by TrackTileTask when a tile's count task throws.
            _telemetryTrackerProvider(Context.CloudContext.HuxleyVersion, Context.Config.IsTelemetryEnabled)
                .Send(_metrics.Value
                    .IncludePage(page)
                    .IncludeTile(tileName)
                    .IncludeError(error)
                    .BuildTile("ErrorLoadingTile"));
        }

        /// <summary>
        /// Awaits a tile's count task and times it. The stopwatch starts when this method is
        /// called, after Task.Run has already started the work, so it measures from that point.
        /// </summary>
        private async Task<T> TrackTileTask<T>(Task<T> task, TrackableMetricValue.CommandCentrePage page, TrackableMetricValue.CommandCentreTile tile)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                return await task;
            }
            catch (Exception e)
            {
                // The failure is sent as a tile error and logged, then rethrown with its original
                // stack, so callers such as GetOverdueBills still see the exception.
                TrackTileError(page, tile, e);
                Logger.LogException(Huxley.VersionIndependent.Utilities.Logging.LogLevel.Error, e.Message, e);
                throw;
            }
            finally
            {
                stopwatch.Stop();
                // Runs on success and on failure; only waits of at least 3000 ms are reported.
                // Example: 3250 ms sends "3250", while 2999 ms sends nothing.
                if (stopwatch.ElapsedMilliseconds >= TileLoadTimeThreshold)
                {
                    TrackTileLoadTime(tile, stopwatch.ElapsedMilliseconds.ToString());
                }
            }
        }

        private IIdamAuthenticator GetIdamAuthenticator(IUIContext context)
        {
            // Cached on the first call; later calls reuse it even when a different context is
            // passed.
            return _idamAuthenticator ?? (_idamAuthenticator = new IdamAuthenticator(IdamClient.Instance, context));
        }

        private string GetAuthToken(IUIContext context)
        {
            // Asks for token info for the current user's username; the string goes to every
            // employee benefits service call below.
            var tokenInfo = GetIdamAuthenticator(context).GetTokenInfo(context.CloudContext.MyUsername);
            return tokenInfo;
        }

        /// <summary>
        /// Uses URL and Data File info from Huxley to build and launch the URL into the user's
        /// default browser.
        /// </summary>
        public void LaunchReorderReport()
        {
            // Uses the injected browser utility, not OpenUrlInDefaultBrowser, so the URL is not
            // checked for being absolute here.
            var browserLauncher = _browserUtility;

            #region Input Validation

            // Each check throws ArgumentException before any URL is built, naming the setting that
            // failed.
            if (Context.ComplianceRegion == ComplianceRegion.Unknown)
            {
                throw new ArgumentException("Unknown Compliance Region", nameof(Context.ComplianceRegion));
            }

            if (Context.CompanyLicence == null)
            {
                throw new ArgumentException("CompanyLicence must not be null", nameof(Context.CompanyLicence));
            }

            if (!Context.CompanyLicence.DataFileGuid.HasValue)
            {
                throw new ArgumentException("CompanyLicence DataFileGuid must not be null", nameof(Context.CompanyLicence.DataFileGuid));
            }

            if (string.IsNullOrEmpty(Context.HuxleyConfigurationSettings.ValnevikReportUrl))
            {
                throw new ArgumentException("ValnevikReportUrl must not be null or empty ", nameof(Context.HuxleyConfigurationSettings.ValnevikReportUrl));
            }
            #endregion

            // Builds base URL + "#/" + region name + "/" + data file guid + "/reorder"; with
            // region Australia that is "<base>#/Australia/<guid>/reorder".
            var fullURL = $"{Context.HuxleyConfigurationSettings.ValnevikReportUrl}#/{Context.ComplianceRegion}/{Context.CompanyLicence.DataFileGuid}/reorder";
            browserLauncher.LaunchWebBrowser(fullURL);
        }


        /// <summary>
        /// Gets a count of the number of overdue invoices with a due date within the last 12 months.
        /// </summary>
        /// <returns>null or an integer greater than zero representing the number of overdue invoices.</returns>
        public async Task<object> GetNumberOfOverdueInvoices()
        {
            // Transaction date (Due Date) late than - 12months
            var service = Context.InitializeService<IPresentationService>();
            var currentDate = _dateTimeProvider.GetCurrentDateTime().Date;
            // Same twelve-month window and strict bounds as GetOverdueBills, applied to open sale
            // events and tracked on the CardsAndActivities page.
            int dueCount = await TrackTileTask(Task.Run(() => service.GetOpenSaleEvents().Count(x => x.Overdue > 0 && x.DueDate.Date > currentDate.AddMonths(-12) && x.DueDate.Date < currentDate))
                ,TrackableMetricValue.CommandCentrePage.CardsAndActivities
                ,TrackableMetricValue.CommandCentreTile.OverdueInvoicesTile);

            return dueCount <= 0 ? (int?)null : dueCount;
        }

        /// <summary>
        /// get the first card's id in the cards list.
        /// </summary>
        /// <returns>card id</returns>
        public int? GetFirstCardIdInCardsList()
        {
            // Reinitialises the card lookup controller with this context on every call, then
            // filters to active customer cards across the complete list.
            CardLookupController.InitializeController(Context);
            CardLookupController.SetFilterType(new CardLookupFilter
            {
                CardType = CardSearchType.CardSearchTypeCustomer,
                CardLookUpType = CardLookupSearchType.CardSearchTypeCompleteList,
                IsActiveOnly = true
            });

            // Copies the whole DataList before taking the first item; an empty list gives the
            // default value and the method returns null.
            UICardLookup firstCardInList = CardLookupController.DataList.ToList().FirstOrDefault();

            if (firstCardInList != default(UICardLookup))
            {
                return firstCardInList.Id;
            }

            return null;
        }


        /// <summary>
        /// Gets the ViewType and intialize EntityInfo for NavigateToAView
        /// </summary>
        /// <returns>ViewInfo</returns>
        public ViewInfo GetContactLogView()
        {
            // The history flyout with an empty EntityInfo is the fallback, returned when there is
            // no card or the lookup throws.
            ViewInfo viewInfo = new ViewInfo
            {
                ViewType = UIViewType.ContactLogHistoryFlyout,
                EntityInfo = new EntityInfo()
            };

            try
            {
                var firstCardIdInCardsList = GetFirstCardIdInCardsList();

                if (firstCardIdInCardsList.HasValue)
                {
                    // With a card, switches to the menu flyout for that card in direct edit mode,
                    // passing the card id as a parameter.
                    viewInfo.ViewType = UIViewType.ContactLogMenuFlyout;
                    viewInfo.EntityInfo = new EntityInfo(typeof(UICard), null, EditMode.DirectEdit, firstCardIdInCardsList);
                }

                return viewInfo;

            }
            catch (Exception ex)
            {
                // The error is logged and the fallback view returned instead of throwing.
                Logger.ErrorException(ex);
                return viewInfo;
            }
        }

        /// <summary>
        /// Gets a count of the number of inTray documents 
        /// </summary>
        /// <returns>null or an integer greater than zero representing the number of inTray documents</returns>
        public async Task<object> GetInTrayDocumentCount()
        {
            var intrayService = Context.InitializeService<IInTrayContainerService>();
            // Runs the synchronous count on the thread pool under TrackTileTask for timing and
            // error telemetry.
            int inTrayDocumentCount = await TrackTileTask(Task.Run(() =>
            {
                return intrayService.GetInTrayDocumentsCount();
            })
                , TrackableMetricValue.CommandCentrePage.HomePage
                , TrackableMetricValue.CommandCentreTile.InTrayInboxTile);

            return inTrayDocumentCount <= 0 ? (int?)null : inTrayDocumentCount;
        }

        /// <summary>
        /// Gets employee benefits consent state synchronously
        /// </summary>
        /// <returns>boolean if consent has been provided</returns>
        public bool RetrieveEmployeeBenefitsConsentState()
        {
            // Each employee benefits call fetches a token and creates a new service; the user id
            // is sent as a string, or null when MyUserId is null.
            var token = GetAuthToken(Context);

            var employeeBenefitsService = Context.CreateService<IEmployeeBenefitsService>();
            var response = employeeBenefitsService.GetEmployeeBenefitsConsentState(token, Context.CloudContext.MyUserId?.ToString());
            
            // A null response counts as not enabled.
            return response?.BenefitsEnabled ?? false;
        }

        /// <summary>
        /// Gets employee benefits portal url synchronously
        /// </summary>
        /// <returns>url for employee benefits admin portal</returns>
        public string RetrieveEmployeeBenefitsUrl()
        {
            var token = GetAuthToken(Context);

            var employeeBenefitsService = Context.CreateService<IEmployeeBenefitsService>();
            var response = employeeBenefitsService.GetEmployeeBenefitsUrl(token, Context.CloudContext.MyUserId?.ToString());

            // The property pattern is true when the response exists and Success has a value; the
            // error box shows only when that value is false, and the method still returns the
            // response's URL or an empty string.
            if (response is {Success: {}} && response.Success == false)
            {
                MessageBoxAlert.Show(
                    MessageBoxAlertType.Error,
                    Languages.Employee_Benefits_ErrorRetrievingPortalUrl_Message,
                    Languages.Employee_Benefits_ErrorRetrievingPortalUrl_Title);
            }

            return response?.BenefitsUrl ?? string.Empty;
        }

        public int EmployeeBenefitsBackfill()
        {
            var token = GetAuthToken(Context);
            var employeeBenefitsService = Context.CreateService<IEmployeeBenefitsService>();
            var result = employeeBenefitsService.EmployeeBenefitsBackfill(token, Context.CloudContext.MyUserId?.ToString());
            // 0 when the service returns null.
            return result?.EmployeesBackfilled ?? 0;
        }

        public IEmployeeBenefitsEmployeeCheck EmployeeBenefitsEmployeeCheck()
        {
            var token = GetAuthToken(Context);
            var employeeBenefitsService = Context.CreateService<IEmployeeBenefitsService>();
            var result = employeeBenefitsService.GetEmployeeBenefitsEmployeeCheck(token, Context.CloudContext.MyUserId?.ToString());
            // Returned without a null check.
            return result;
        }

        public IEmployeeBenefitsTaskSummary GetEmployeeBenefitsTaskSummary()
        {
            var token = GetAuthToken(Context);
            var employeeBenefitsService = Context.CreateService<IEmployeeBenefitsService>();
            var result = employeeBenefitsService.GetEmployeeBenefitsTaskSummary(token, Context.CloudContext.MyUserId?.ToString());
            return result;
        }

        public void ShowT2pOnboardingMessageBox()
        {
            // Returns unless the file is an Australian online file, this controller hasn't shown
            // the box yet and the helper says to show it; the helper is only asked once the other
            // checks pass.
            if (ComplianceRegion != ComplianceRegion.Australia || !IsOnlineFile || _hasTapToPayOnboardingShown || !GetTapToPayHelper().ShouldShowTapToPayOnboardingNotification())
            {
                return;
            }

            var companyLicenseDataFileGuid = Context.CompanyLicence.DataFileGuid.ToString();
            // When the stored setting for this key and data file guid is true, the box is skipped.
            if (UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.T2pOnboarding, companyLicenseDataFileGuid))
            {
                return;
            }

            var title = Languages.SalesCommandCentre_T2pOnboardingMessageBox_Title;
            
            // body
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem> bodyItems = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
                {
                    Paragraph = Languages.SalesCommandCentre_T2pOnboardingMessageBox_Body,
                    Links = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem>
                    {
                        new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem
                        {
                            LinkText = Languages.SalesCommandCentre_T2pOnboardingMessageBox_LinkText,
                            LinkUrl = GetTapToPayHelper().GetTapToPayHelpLink()
                        }
                    }
                }
            };
            
            // buttons
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton> buttons = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    // Setup is the default button; the second button stores the do-not-show
                    // setting for this data file.
                    Text = Languages.SalesCommandCentre_T2pOnboardingMessageBox_Setup_Button,
                    Action = RedirectToTapToPayOnboarding,
                    IsDefaultButton = true,
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SalesCommandCentre_T2pOnboardingMessageBox_DoNotAskAgain_Button,
                    Action = GetDoNotShowAgainAction(MessageOptionType.T2pOnboarding)
                }
            };
            
            VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.XMessageBox.Show(
                title,
                bodyItems,
                buttons,
                msgImage: VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.MessageBoxImage.TapToPayOnboarding
            );

            // Set only after Show returns; the early returns leave it false, so later calls check
            // again.
            _hasTapToPayOnboardingShown = true;
        }
        
        public void ShowSecureInvoicingMessageBox()
        {
            // This Windows is specifically only for Australia On-Line File, if it is not for that, simply return.
            if (ComplianceRegion != ComplianceRegion.Australia || !IsOnlineFile)
            {
                return;
            }

            // If a company doesn't exist in Invoices, display no expired Message Box.
            if (GetSecureInvoicingHelper().IsNewToInvoices())
            {
                // A file new to invoices gets only this box; the registration-status cases below
                // are skipped.
                ShowIsNewToInvoicesMessageBox();
                return;
            }

            // Online Payments registration status different scenarios
            switch (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus)
            {
                case OnlinePaymentsRegistrationStatus.Expired: // Invoices not registered with post trial state
                    // Compared with true, so a result that isn't true falls through to the
                    // after-grace check, and when neither is true no box is shown.
                    if (GetSecureInvoicingHelper().IsBeforeGracePeriodEndDate() == true)
                    {
                        ShowNonExpiredMessageBox();              // Invoices not registered with post trial state and before the grace period end date
                    }
                    else if (GetSecureInvoicingHelper().IsAfterGracePeriodEndDate() == true)
                    {
                        ShowExpiredMessageBox();             // Invoices not registered with post trial state and after the grace period end date
                    }
                    break;

                // Shows the submitted-state box only when the helper agrees.
                case OnlinePaymentsRegistrationStatus.OrganisationSubmitted: // Invoices not registered with Bank Details Submit state
                    if (GetSecureInvoicingHelper().ShouldShowNoExpiredMessageBoxForOipSubmitted() == true)
                        ShowNonExpiredMessageBoxForOipSubmitted();
                    break;

                // whatever account registered status which start setup for payments can't show the no expired
                case OnlinePaymentsRegistrationStatus.OrganisationFailed:
                case OnlinePaymentsRegistrationStatus.OrganisationVerified:
                case OnlinePaymentsRegistrationStatus.RegistrationComplete:
                // Other statuses show nothing.
                default:
                    break;
            }
        }

        private void ShowIsNewToInvoicesMessageBox()
        {
            // Each secure invoicing box first checks its own do-not-show setting for this data
            // file.
            var doNotShowMsgKeyName = Context.CompanyLicence.DataFileGuid.ToString();

            if (UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.IsNewToInvoices, doNotShowMsgKeyName))
            {
                return;
            }

            var title = Languages.SalesCommandCentre_SecureInvoicingMessageBox_IsNewToInvoices_Title;
            //Body
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem> bodyItems = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
                {
                    Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_IsNewToInvoices_Paragraph_1
                }
            };
            
            // RedirectToSecureInvoicingHelpPage is called while the box is built and its result is
            // stored as the link action; the same string serves as paragraph and link text.
            bodyItems.Add(new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
            {
                Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_3,
                Links = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem>()
                {
                    new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem()
                    {
                        LinkText = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_3,
                        LinkAction = GetSecureInvoicingHelper().RedirectToSecureInvoicingHelpPage()
                    }
                }
            });
            
            // bottom buttons
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton> buttons = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_GetStartedButtonText,
                    Action = RedirectToUpgradeToSecureInvoicing,
                    IsDefaultButton = true
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_DonotAskAgain,
                    Action = GetDoNotShowAgainAction(MessageOptionType.IsNewToInvoices)
                }
            };

            VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.XMessageBox.Show(
                title,
                bodyItems,
                buttons,
                msgImage: VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.MessageBoxImage.Information);
        }

        /// <summary>
        /// With the default No, returns true for any level other than No; with any other level,
        /// only that exact level passes. Example: HasPermission(id) is true unless the user has No,
        /// while HasPermission(id, X) is true only when the user has X.
        /// </summary>
        public bool HasPermission(SystemEntitlementId entitlementId, HasEntitlement accessLevel = HasEntitlement.No)
        {
            return accessLevel == HasEntitlement.No
                ? Context.CurrentUser.HasEntitlement(entitlementId) != accessLevel
                : Context.CurrentUser.HasEntitlement(entitlementId) == accessLevel;
        }


        private void ShowNonExpiredMessageBox()
        {
            var doNotShowMsgKeyName = Context.CompanyLicence.DataFileGuid.ToString();

            if (UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.NonExpired, doNotShowMsgKeyName))
            {
                return;
            }

            var remainDays = GetSecureInvoicingHelper().RemainDaysToGracePeriodEndDate();
            // The remaining days fill the title's format placeholder.
            var title = string.Format(Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Title, remainDays);
            // body
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem> bodyItems = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
                {
                    Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_1
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
                {
                    Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_2
                }
            };
            
            bodyItems.Add(new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
            {
                Paragraph = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_3,
                Links = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem>()
                {
                    new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem()
                    {
                        LinkText = Languages.SalesCommandCentre_SecureInvoicingMessageBox_NonExpired_Content_Paragraph_3,
                        LinkAction = GetSecureInvoicingHelper().RedirectToSecureInvoicingHelpPage()
                    }
                }
            });

            // bottom buttons
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton> buttons = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_UpgradeNow,
                    Action = RedirectToUpgradeToSecureInvoicing,
                    IsDefaultButton = true
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_DonotAskAgain,
                    Action = GetDoNotShowAgainAction(MessageOptionType.NonExpired)
                }
            };

            VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.XMessageBox.Show(
                title,
                bodyItems,
                buttons,
                msgImage: VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.MessageBoxImage.SecureInvoicingNonExpired);
        }

        private void ShowNonExpiredMessageBoxForOipSubmitted()
        {
            var doNotShowMsgKeyName = Context.CompanyLicence.DataFileGuid.ToString();

            if (UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.NonExpiredOipSubmitted, doNotShowMsgKeyName))
            {
                return;
            }

            // The body comes from the helper with the same source tag as the other secure
            // invoicing redirects; the second button has no action.
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem> bodyItems = GetSecureInvoicingHelper().GetSecureInvoicingMessageBoxBodyItemsForOipSubmitted("commandCentreSecureInvoicingModal");

            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton> buttons = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_DonotAskAgain,
                    Action = GetDoNotShowAgainAction(MessageOptionType.NonExpiredOipSubmitted)
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_CancelButtonText
                },
            };

            VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.XMessageBox.Show(
                Languages.SecureInvoicingMessageBox_NoExpired_Title_For_OIP_Submitted,
                bodyItems,
                buttons,
                msgImage: VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.MessageBoxImage.Information);
        }

        private void ShowExpiredMessageBox()
        {
            var doNotShowMsgKeyName = Context.CompanyLicence.DataFileGuid.ToString();

            if (UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.Expired, doNotShowMsgKeyName))
            {
                return;
            }

            var title = Languages.SalesCommandCentre_SecureInvoicingMessageBox_Expired_Title;
            // body
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem> bodyItems = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
                {
                    Paragraph = Languages.SecureInvoicingMessageBox_Expired_Content_Paragraph_1
                }
            };

            // The help link action and the account URL are both computed when the box is built,
            // not when clicked.
            bodyItems.Add(new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.BodyItem
            {
                Paragraph = Languages.SecureInvoicingMessageBox_Expired_Content_Paragraph_2,
                Links = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem>()
                {
                    new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem()
                    {
                        LinkText = Languages.SecureInvoicingMessageBox_HelpLinkText,
                        LinkAction = GetSecureInvoicingHelper().RedirectToSecureInvoicingHelpPage()
                    },
                    new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.LinkItem()
                    {
                        LinkText = Languages.SecureInvoicingMessageBox_MyAccountLinkText,
                        LinkUrl = GetSecureInvoicingHelper().GetMyAccountUrl("commandCentreSecureInvoicingModal")
                    }
                }
            });

            // bottom buttons
            List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton> buttons = new List<VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton>
            {
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_UpgradeNow,
                    Action = RedirectToUpgradeToSecureInvoicing,
                    IsDefaultButton = true
                },
                new VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.ModelessDialogButton
                {
                    Text = Languages.SecureInvoicingMessageBox_DonotAskAgain,
                    Action = GetDoNotShowAgainAction(MessageOptionType.Expired)
                }
            };

            VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.XMessageBox.Show(
                title,
                bodyItems,
                buttons,
                msgImage: VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox.MessageBoxImage.Information);
        }

        private Action GetDoNotShowAgainAction(MessageOptionType key)
        {
            // The guid is read when the action is built, so the setting is stored for the data
            // file current at that moment.
            var dataFileGuid = Context.CompanyLicence.DataFileGuid.ToString();
            // The tracking window name is CommandCentre unless the key is one of the three listed
            // below.
            var windowsName = "CommandCentre";
            if (key.Equals(MessageOptionType.NonExpiredOipSubmitted))
            {
                windowsName = "CommandCentreForOipSubmitted";
            }
            else if (key.Equals(MessageOptionType.IsNewToInvoices))
            {
                windowsName = "CommandCentreForIsNewToInvoices";
            }
            else if (key.Equals(MessageOptionType.T2pOnboarding))
            {
                windowsName = "CommandCentreForTapToPayOnboarding";
            }

            // Clicking stores the do-not-show setting, then sends tracking through the secure
            // invoicing helper, including for the TapToPay key.
            return () =>
            {
                UserSettingsStorageHelper.SetShowMessageSetting(key, dataFileGuid);
                GetSecureInvoicingHelper().TrackingSecureInvoicingDoNotAskAgain(windowsName);
            };
        }

        private void RedirectToTapToPayOnboarding()
        {
            // Passes the source tag for this modal to the TapToPay helper's redirect.
            GetTapToPayHelper().RedirectToTapToPayOnboarding("commandCentreTapToPayOnboardingModal");
        }

        private void RedirectToUpgradeToSecureInvoicing()
        {
            GetSecureInvoicingHelper().RedirectToUpgradeToSecureInvoicing("commandCentreSecureInvoicingModal");
        }

        private ISecureInvoicingHelper GetSecureInvoicingHelper()
        {
            // Created with the current Context on first use and reused afterwards.
            return _secureInvoicingHelper ?? (_secureInvoicingHelper = new SecureInvoicingHelper(Context));
        }

        private ITapToPayHelper GetTapToPayHelper()
        {
            // Same lazy pattern as the secure invoicing helper.
            return _tapToPayHelper ?? (_tapToPayHelper = new TapToPayHelper(Context));
        }
    }
}
