using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.Utilities.ServiceContext;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>
    /// A user's session with one open company file. Services are the classes of this program that
    /// implement the asked interface over the company file; one of each is kept per session.
    /// </summary>
    public class UIContext : IUIContext, IUIObjectCache
    {
        public static VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher.EventPublisher EventPublisher { get; } = new VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher.EventPublisher();

        /// <summary>Raised when documents of the in tray are added, removed or unlinked, for the open screens that show them.</summary>
        public static event System.Action<VALNEVIK.Huxley.API.Enums.InTrayNotificationType, InTray.InTrayNotification> InTrayNotificationFired;

        /// <summary>The open screens that hear of in-tray changes.</summary>
        public static System.Collections.Generic.IList<InTray.IReceiveInTrayNotification> InTrayNotificationSubscribers { get; } = new System.Collections.Generic.List<InTray.IReceiveInTrayNotification>();

        public static void FireInTrayNotification(VALNEVIK.Huxley.API.Enums.InTrayNotificationType type, InTray.InTrayNotification notification = null)
        {
            InTrayNotificationFired?.Invoke(type, notification);
            foreach (var subscriber in System.Linq.Enumerable.ToList(InTrayNotificationSubscribers))
            {
                subscriber.ReceiveInTrayNotification(type, notification);
            }
        }

        /// <summary>Raised when a document being attached could not be added, with the reason.</summary>
        public static event System.Action<VALNEVIK.Huxley.API.Enums.NewDocumentState> DocumentStateNotification;

        public static void FireDocumentStateNotification(VALNEVIK.Huxley.API.Enums.NewDocumentState state) => DocumentStateNotification?.Invoke(state);

        /// <summary>Raised when the attached-document flags of a list have been brought up to date.</summary>
        public static event System.EventHandler AttachmentNotification;

        public static void FireAttachmentNotification() => AttachmentNotification?.Invoke(null, System.EventArgs.Empty);

        private static readonly Lazy<Type[]> ServiceTypes = new Lazy<Type[]>(() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && (a == typeof(UIContext).Assembly || a.GetReferencedAssemblies().Any(r => r.FullName == typeof(UIContext).Assembly.FullName)))
            .SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(new[] { typeof(CompanyFileDatabase) }) != null)
            .ToArray());

        /// <summary>The one store of each company file's session, which every screen over the file shares.</summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CompanyFileDatabase, SessionStore> Sessions = new System.Runtime.CompilerServices.ConditionalWeakTable<CompanyFileDatabase, SessionStore>();

        private readonly Dictionary<Type, object> _services;
        private readonly Dictionary<Type, List<IUIBusinessRuleDescriptor>> _objectRules = new Dictionary<Type, List<IUIBusinessRuleDescriptor>>();
        private int _trackingSuspended;

        public UIContext(CompanyFileDatabase database, IUIViewPresenter presenter)
        {
            Database = database;
            Presenter = presenter;
            SessionStore = database == null ? new SessionStore() : Sessions.GetValue(database, d => new SessionStore(d));
            Validation = new ObjectValidation();
            _services = new Dictionary<Type, object>();
            if (database != null)
            {
                VALNEVIK.Huxley.UI.Utilities.MailOutbox.OpenBeside(database.FilePath);
                VALNEVIK.Huxley.UI.Utilities.MailOutbox.Sent = (to, subject, type, number) => new VALNEVIK.Huxley.Services.Entities.SentEmailLogService(database).Record(to, subject, type, number);
                IsReadOnly = database.Licence.ReadOnlyStatus != VALNEVIK.Huxley.API.Security.Licensing.ReadOnlyStatus.None;
            }
        }

        /// <summary>A screen's own context over the same session: same file, services and store.</summary>
        public UIContext(IUIContext session)
        {
            var inner = (UIContext)session;
            Database = inner.Database;
            Presenter = inner.Presenter;
            SessionStore = inner.SessionStore;
            Validation = inner.Validation;
            IsReadOnly = inner.IsReadOnly;
            CurrentUser = inner.CurrentUser;
            LinkedView = inner.LinkedView;
            _services = inner._services;
            _oAuthResults = inner._oAuthResults;
        }

        public CompanyFileDatabase Database { get; }

        public IUIViewPresenter Presenter { get; }

        public ICompanyFileStore SessionStore { get; }

        public IUIObjectValidation Validation { get; }

        /// <summary>The screen the session was made for.</summary>
        public UIViewType LinkedView { get; set; }

        public CompanySettings Settings => Database.Single<CompanySettings>();

        public IUIProductProfile ProductProfile => Settings;

        public IUIConfig Config { get; } = new UIConfig();

        /// <summary>The culture of the company's region, for its dates and amounts.</summary>
        public System.Globalization.CultureInfo Culture => System.Globalization.CultureInfo.GetCultureInfo(ComplianceRegion == VALNEVIK.Huxley.API.Configuration.ComplianceRegion.NZ ? "en-NZ" : "en-AU");

        /// <summary>The linked accounts of the company file.</summary>
        public IEnumerable<IUIDefaultAccount> DefaultAccounts => Database.Table<Data.DefaultAccount>().Select(d => { var a = new Setup.UIDefaultAccount(Database.Copy(d)); a.SetContext(this); return (IUIDefaultAccount)a; }).ToList();

        public VALNEVIK.Huxley.API.Entities.IAccountingProperties AccountingProperties => Settings;

        public IUICompanySettings CompanySettings => Settings;

        public IUICompanyPreferences CompanyPreferences => new UICompanyPreferences(Settings);

        public IUICompanyPreferences HuxleyCompanyPreferences => CompanyPreferences;

        public IUIUserPreferences UserPreferences => new UI.Model.Facades.Users.UIUserPreferences(Settings);

        public IUICompanySendEmailProfile CompanySendEmailProfile => Settings;

        public bool IsReadOnly { get; set; }

        public bool IsOnlineFile => Database?.IsOnlineFile ?? false;

        /// <summary>Whether a screen session that keeps a container reads it afresh the next time.</summary>
        public ContextResetStatus ResetContainerStatus { get; set; }

        /// <summary>True when the company file is registered for single touch payroll phase 2.</summary>
        public bool IsStpPhase2 => (CreateService<ICompanyPropertyService>(false).GetProperty(KnownCompanyProperty.RegisterForStpPhase2) as ICompanyPropertyBool)?.Value ?? false;

        /// <summary>
        /// What payroll still lacks: tax tables, or the payroll year of the general payroll
        /// information. (Payroll linked accounts are not kept apart yet, so NoPaymentMethod is not told.)
        /// </summary>
        public PayrollSetupStatus GetPayrollSetupStatus()
        {
            var status = PayrollSetupStatus.Complete;
            if (Database.Table<Data.TaxTable>().Count == 0)
            {
                status |= PayrollSetupStatus.NoTaxTable;
            }
            if ((Database.Table<Data.PayrollSettings>().FirstOrDefault()?.CurrentYear ?? 0) == 0)
            {
                status |= PayrollSetupStatus.NoPayRun;
            }
            return status;
        }

        public bool IsLocalFile => !IsOnlineFile;

        public string VersionDescription => typeof(UIContext).Assembly.GetName().Version.ToString();

        public TrackPropertyChangeState TrackPropertyChangeState =>
            _trackingSuspended > 0 ? TrackPropertyChangeState.Suspended : TrackPropertyChangeState.Enabled;

        public void SuspendTrackingPropertyChanges()
        {
            _trackingSuspended++;
        }

        public void RestoreTrackingPropertyChanges()
        {
            if (_trackingSuspended > 0)
            {
                _trackingSuspended--;
            }
        }

        public bool VerifyReadOnlyStatus()
        {
            return IsReadOnly;
        }

        public T CreateService<T>() where T : class, IServiceBase
        {
            return CreateService<T>(true);
        }

        /// <summary>
        /// The session's service of that interface, or null when the program has none. Reading
        /// and writing services are the same here.
        /// </summary>
        public T CreateService<T>(bool forUpdate) where T : class, IServiceBase
        {
            object service;
            // Services are asked for on background threads too (documents added to the in tray together).
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out service))
                {
                    var type = ServiceTypes.Value.FirstOrDefault(typeof(T).IsAssignableFrom);
                    service = type == null ? null : Activator.CreateInstance(type, Database);
                    _services[typeof(T)] = service;
                }
            }
            if (service is Services.Entities.UserPropertyService userProperties)
            {
                userProperties.UserId = CurrentUser?.Id ?? 0;
            }
            return service as T;
        }

        public object CreateService(Type serviceType, bool forUpdate)
        {
            return GetType().GetMethods().First(m => m.Name == nameof(CreateService) && m.IsGenericMethod && m.GetParameters().Length == 1)
                .MakeGenericMethod(serviceType).Invoke(this, new object[] { forUpdate });
        }


        public ILibraryService CreateLibraryService(string server, int port)
        {
            return new Stubs.LibraryService(server, port);
        }

        /// <summary>The versions of the program's server installed on the company file server at that address.</summary>
        public IEnumerable<Version> GetInstalledServersVersions(string serverName, int portNumber) => CreateLibraryService(serverName, portNumber).GetInstalledServersVersions();

        public event EventHandler<DecoratorFaultingArgs> OnDecoratorFaulting;

        public void InvokeOnDecoratorFault(DecoratorFaultArgs e)
        {
            OnDecoratorFaulting?.Invoke(this, new DecoratorFaultingArgs(e.Exception));
            OnDecoratorFault?.Invoke(this, e);
        }

        public event EventHandler<DecoratorFaultArgs> OnDecoratorFault;

        /// <summary>A session no longer used tells nobody of its faults and cache changes.</summary>
        public void Dispose()
        {
            OnDecoratorFaulting = null;
            OnDecoratorFault = null;
            OnCacheRefreshEvent = null;
        }

        /// <summary>Reads the company's setting of the feature before a screen asks for it.</summary>
        public void RetrieveFeatureSettings(Features feature)
        {
            SessionStore.SetObject(feature, FeatureIsEnabledForCompany(feature));
        }

        /// <summary>Tells the screens a call made for them failed; the answer says whether the failing screen closes.</summary>
        public DecoratorFaultArgs RaiseDecoratorFaulting(Exception exception)
        {
            var args = new DecoratorFaultingArgs(exception);
            OnDecoratorFaulting?.Invoke(this, args);
            OnDecoratorFault?.Invoke(this, args.FaultArgs);
            return args.FaultArgs;
        }

        public IUICompanyFileLicence CompanyLicence => new CompanyFileLicence(Settings);

        public IUICompanyFileLicence License => CompanyLicence;

        /// <summary>The user's documents folder.</summary>
        private Dictionary<VALNEVIK.Huxley.Utilities.OAuth.OAuthResource, VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult> _oAuthResults = new Dictionary<VALNEVIK.Huxley.Utilities.OAuth.OAuthResource, VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult>();

        /// <summary>The sign-in to the online service kept for this session; null when there is none.</summary>
        public VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult GetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource)
        {
            VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult result;
            return _oAuthResults.TryGetValue(resource, out result) ? result : null;
        }

        /// <summary>Keeps the sign-in for the session; null forgets it, so the next call signs in again.</summary>
        public void SetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource, VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult result)
        {
            if (result == null)
            {
                _oAuthResults.Remove(resource);
                return;
            }
            _oAuthResults[resource] = result;
        }

        public string GetCurrentUserDocumentsPath(bool create)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public ICompany Company => Settings;


        public VALNEVIK.Huxley.API.Entities.MerchantConfig.IInvoiceControls InvoiceControls { get; } = new Stubs.InvoiceControls();

        public IHuxleyConfigurationSettings HuxleyConfigurationSettings { get; } = new HuxleyConfigurationSettings();

        /// <summary>The user signed in to the company file; set by the sign-in.</summary>
        public IUser CurrentUser { get; set; }

        public ICloudContext CloudContext => VALNEVIK.Huxley.Utilities.ServiceContext.CloudContext.Current;

        /// <summary>Signed in online while the program's online session names a user (as for the application); signing in sets that name, false ends it.</summary>
        public bool LoggedIntoCloud
        {
            get { return !string.IsNullOrEmpty(CloudContext.LoggedInMyUsername); }
            set { if (!value) CloudContext.LoggedInMyUsername = null; }
        }

        public ComplianceRegion ComplianceRegion => Settings.ComplianceRegion;

        public Version Version => typeof(UIContext).Assembly.GetName().Version;

        public string GetVersionedCurrentUserDocumentsPath(bool create) => GetVersionedDocumentsPath(Environment.SpecialFolder.MyDocuments, create);

        public string GetVersionedAllUsersDocumentsPath(bool create) => GetVersionedDocumentsPath(Environment.SpecialFolder.CommonDocuments, create);

        public string GetCurrentUserApplicationDataPath(bool create) => GetVersionedDocumentsPath(Environment.SpecialFolder.ApplicationData, create);

        public string GetAllUsersApplicationDataPath(bool create) => GetVersionedDocumentsPath(Environment.SpecialFolder.CommonApplicationData, create);

        /// <summary>The program's folder for this version under the given documents folder.</summary>
        private string GetVersionedDocumentsPath(Environment.SpecialFolder documents, bool create)
        {
            var path = Path.Combine(Environment.GetFolderPath(documents), "Huxley", Version.ToString(2));
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>A client of the online service of that interface, or null when the program has none.</summary>
        public T CreateCollabService<T>() where T : class
        {
            var type = typeof(UIContext).Assembly.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
            return type == null ? null : Activator.CreateInstance(type) as T;
        }

        public bool TryGetLookupObject<T>(int id, out T value) where T : class, ILookupKey
        {
            value = Database.FindById<T>(id);
            return value != null;
        }

        /// <summary>Drops what the session keeps of those sets, so they are read again from the file.</summary>
        public void ClearCache(params SetType[] setTypes)
        {
            foreach (var setType in setTypes)
            {
                ((SessionStore)SessionStore).ClearKey(setType);
            }
        }

        /// <summary>Clears the sets and tells the open lookups that they have changed.</summary>
        public void RefreshCache(params SetType[] setTypes)
        {
            ClearCache(setTypes);
            OnCacheRefreshEvent?.Invoke(this, new CacheRefreshEventArgs(setTypes));
        }

        /// <summary>Clears the rows read as T and tells the open lookups which set they belong to.</summary>
        public void RefreshLookupDataCache<T>()
        {
            ((SessionStore)SessionStore).ClearKey(typeof(T));
            var name = typeof(T).Name;
            name = name.StartsWith("I") ? name.Substring(1) : name;
            name = name.EndsWith("Lookup") ? name.Substring(0, name.Length - "Lookup".Length) : name;
            var changed = Enum.GetValues(typeof(SetType)).Cast<SetType>().Where(s => s.ToString() == name);
            OnCacheRefreshEvent?.Invoke(this, new CacheRefreshEventArgs(changed));
        }

        /// <summary>The business rules kept for a UI model type; none until a container's rules are set.</summary>
        public IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules(Type objectType)
        {
            return _objectRules.TryGetValue(objectType, out var rules) ? rules : Enumerable.Empty<IUIBusinessRuleDescriptor>();
        }

        public void SetObjectRules(Type objectType, IEnumerable<IUIBusinessRuleDescriptor> rules)
        {
            _objectRules[objectType] = (rules ?? Enumerable.Empty<IUIBusinessRuleDescriptor>()).ToList();
        }

        public IUIOnlineRegistration OnlineRegistration { get; } = new OnlineRegistration();

        public VALNEVIK.Huxley.API.Enums.OnlinePayments.CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus => OnlineRegistration.CustomerPaymentSurchargingRegistrationStatus;

        public IUIConnection Connection => new CompanyFileConnection(IsOnlineFile);

        public IUICache Cache => new UICache(Database);


        public bool TryGetReferenceObject<T>(int id, out T value) where T : class, IBusinessObject
        {
            value = Database.Copy(Database.FindById<T>(id));
            return value != null;
        }

        /// <summary>The stored object of that id, read through its service.</summary>
        public bool TryGetReferenceObject<T, TService>(int id, out T value) where T : class, IBusinessObject where TService : class, VALNEVIK.Huxley.API.Services.Core.IBusinessObjectService<T>
        {
            value = CreateService<TService>().GetItemById(id);
            return value != null;
        }

        public event EventHandler<CacheRefreshEventArgs> OnCacheRefreshEvent;

        /// <summary>
        /// Lookup rows are read from the company file on each call, so they are never stale; false
        /// when the file keeps no record of that kind.
        /// </summary>
        public bool TryGetLookupData<T>(out IEnumerable<T> data) where T : class
        {
            var rows = Database.FindAll<T>();
            data = rows.Select(r => Database.Copy(r)).ToList();
            return rows.Count > 0;
        }

        public bool TryGetLookupDataWithRefresh<T>(out IEnumerable<T> data) where T : class
        {
            return TryGetLookupData(out data);
        }

        public bool IsNzComplianceRegion => ComplianceRegion == ComplianceRegion.NZ;

        /// <summary>A feature is on when the program's setting "Feature.Name" says true.</summary>
        public bool FeatureIsEnabled(Features feature, bool showWarning = true)
        {
            bool enabled;
            return bool.TryParse(VALNEVIK.Huxley.Utilities.Context.ConfigurationHelper.GetAppSettingStatic("Feature." + feature, null), out enabled) && enabled;
        }

        public bool FeatureIsEnabledForCompany(Features feature)
        {
            return FeatureIsEnabled(feature, false);
        }

        /// <summary>The session reads its sets from the open file, so storing them is writing the file.</summary>
        public void SaveCacheToStorage()
        {
            Database.Save();
        }
    }
}
