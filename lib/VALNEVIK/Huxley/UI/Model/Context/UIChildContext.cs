/*
 * Forwards every IUIContext member to the context given at construction, so a screen's context
 * shares its parent's session state, services, caches and events. Only the parent reference is
 * stored here. Each property read goes to the parent on every call. Setters, event subscriptions
 * and cache calls change the parent's state, and every other context on the same parent sees that
 * change. Being abstract, it is used only through subclasses.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Utilities.ServiceContext;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// A context for one screen or process that wraps the session context: everything not its own
    /// is the wrapped context's.
    /// </summary>
    public abstract class UIChildContext : IUIContext
    {
        /// <summary>
        /// The parent is not checked for null; with null, construction succeeds and the first
        /// member access throws NullReferenceException.
        /// </summary>
        protected UIChildContext(IUIContext parentContext)
        {
            ParentContext = parentContext;
        }

        /// <summary>
        /// Set once by the constructor and never changed, so all forwarding goes to the same parent
        /// for the context's life.
        /// </summary>
        public IUIContext ParentContext { get; }

        /// <summary>
        /// Each of these properties is read from the parent at every access, so a change in the
        /// parent's state shows here at once.
        /// </summary>
        public IUIProductProfile ProductProfile => ParentContext.ProductProfile;
        public UIViewType LinkedView => ParentContext.LinkedView;
        public IUIConfig Config => ParentContext.Config;
        public System.Globalization.CultureInfo Culture => ParentContext.Culture;
        public System.Collections.Generic.IEnumerable<IUIDefaultAccount> DefaultAccounts => ParentContext.DefaultAccounts;
        public ICompanyFileStore SessionStore => ParentContext.SessionStore;
        public IUICompanySettings CompanySettings => ParentContext.CompanySettings;
        public IUICompanyPreferences CompanyPreferences => ParentContext.CompanyPreferences;

        public IUICompanyPreferences HuxleyCompanyPreferences => ParentContext.HuxleyCompanyPreferences;
        public IUIUserPreferences UserPreferences => ParentContext.UserPreferences;
        public IUICompanySendEmailProfile CompanySendEmailProfile => ParentContext.CompanySendEmailProfile;
        public IUIViewPresenter Presenter => ParentContext.Presenter;
        public IUIObjectValidation Validation => ParentContext.Validation;
        public TrackPropertyChangeState TrackPropertyChangeState => ParentContext.TrackPropertyChangeState;
        /// <summary>
        /// Read-only state is the parent's; this context has no way to be read-only on its own.
        /// </summary>
        public bool IsReadOnly => ParentContext.IsReadOnly;
        public bool IsOnlineFile => ParentContext.IsOnlineFile;
        public bool IsStpPhase2 => ParentContext.IsStpPhase2;
        /// <summary>
        /// Methods like this pass their arguments through unchanged and return the parent's result.
        /// </summary>
        public PayrollSetupStatus GetPayrollSetupStatus() => ParentContext.GetPayrollSetupStatus();
        public string VersionDescription => ParentContext.VersionDescription;
        public IUICompanyFileLicence CompanyLicence => ParentContext.CompanyLicence;
        public IUICompanyFileLicence License => ParentContext.License;
        public string GetCurrentUserDocumentsPath(bool create) => ParentContext.GetCurrentUserDocumentsPath(create);
        public VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult GetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource) => ParentContext.GetOAuthResult(resource);
        public void SetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource, VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult result) => ParentContext.SetOAuthResult(resource, result);
        public ICompany Company => ParentContext.Company;
        public IUser CurrentUser => ParentContext.CurrentUser;
        public ICloudContext CloudContext => ParentContext.CloudContext;

        /// <summary>
        /// The setter writes the parent's flag, so marking this context logged in marks the shared
        /// session for every sibling context too.
        /// </summary>
        public bool LoggedIntoCloud
        {
            get { return ParentContext.LoggedIntoCloud; }
            set { ParentContext.LoggedIntoCloud = value; }
        }

        public void SuspendTrackingPropertyChanges() => ParentContext.SuspendTrackingPropertyChanges();
        public void RestoreTrackingPropertyChanges() => ParentContext.RestoreTrackingPropertyChanges();
        public bool VerifyReadOnlyStatus() => ParentContext.VerifyReadOnlyStatus();
        /// <summary>
        /// The out value is whatever the parent assigns; the constraints match the interface's so
        /// the call passes through unchanged.
        /// </summary>
        public bool TryGetLookupObject<T>(int id, out T value) where T : class, ILookupKey => ParentContext.TryGetLookupObject(id, out value);
        public bool TryGetReferenceObject<T>(int id, out T value) where T : class, IBusinessObject => ParentContext.TryGetReferenceObject(id, out value);
        public bool TryGetReferenceObject<T, TService>(int id, out T value) where T : class, IBusinessObject where TService : class, VALNEVIK.Huxley.API.Services.Core.IBusinessObjectService<T> => ParentContext.TryGetReferenceObject<T, TService>(id, out value);
        public string GetVersionedCurrentUserDocumentsPath(bool create) => ParentContext.GetVersionedCurrentUserDocumentsPath(create);
        public string GetVersionedAllUsersDocumentsPath(bool create) => ParentContext.GetVersionedAllUsersDocumentsPath(create);
        public string GetCurrentUserApplicationDataPath(bool create) => ParentContext.GetCurrentUserApplicationDataPath(create);
        public string GetAllUsersApplicationDataPath(bool create) => ParentContext.GetAllUsersApplicationDataPath(create);
        /// <summary>
        /// Services are created by the parent; forUpdate is passed on as given.
        /// </summary>
        public T CreateService<T>() where T : class, IServiceBase => ParentContext.CreateService<T>();
        public T CreateService<T>(bool forUpdate) where T : class, IServiceBase => ParentContext.CreateService<T>(forUpdate);
        public object CreateService(Type serviceType, bool forUpdate) => ParentContext.CreateService(serviceType, forUpdate);
        public T CreateCollabService<T>() where T : class => ParentContext.CreateCollabService<T>();
        public ComplianceRegion ComplianceRegion => ParentContext.ComplianceRegion;
        public Version Version => ParentContext.Version;
        public IAccountingProperties AccountingProperties => ParentContext.AccountingProperties;
        /// <summary>
        /// Cache calls act on the parent's cache, so clearing from one screen clears it for all
        /// contexts sharing that parent.
        /// </summary>
        public void ClearCache(params SetType[] setTypes) => ParentContext.ClearCache(setTypes);
        public void RefreshCache(params SetType[] setTypes) => ParentContext.RefreshCache(setTypes);
        public void RefreshLookupDataCache<T>() => ParentContext.RefreshLookupDataCache<T>();
        public IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules(Type objectType) => ParentContext.GetObjectRules(objectType);
        public void SetObjectRules(Type objectType, IEnumerable<IUIBusinessRuleDescriptor> rules) => ParentContext.SetObjectRules(objectType, rules);
        public IUIOnlineRegistration OnlineRegistration => ParentContext.OnlineRegistration;
        public IUIConnection Connection => ParentContext.Connection;
        public IUICache Cache => ParentContext.Cache;
        public bool IsLocalFile => ParentContext.IsLocalFile;
        public bool IsNzComplianceRegion => ParentContext.IsNzComplianceRegion;
        /// <summary>
        /// This default of true applies only when the call goes through a UIChildContext-typed
        /// reference; through IUIContext, C# uses the interface's default, since defaults follow
        /// the static type.
        /// </summary>
        public bool FeatureIsEnabled(Features feature, bool showWarning = true) => ParentContext.FeatureIsEnabled(feature, showWarning);
        public bool FeatureIsEnabledForCompany(Features feature) => ParentContext.FeatureIsEnabledForCompany(feature);
        public VALNEVIK.Huxley.API.Entities.MerchantConfig.IInvoiceControls InvoiceControls => ParentContext.InvoiceControls;
        public VALNEVIK.Huxley.API.Enums.OnlinePayments.CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus => ParentContext.CustomerPaymentSurchargingRegistrationStatus;
        public IHuxleyConfigurationSettings HuxleyConfigurationSettings => ParentContext.HuxleyConfigurationSettings;
        public bool TryGetLookupData<T>(out IEnumerable<T> data) where T : class => ParentContext.TryGetLookupData(out data);
        public bool TryGetLookupDataWithRefresh<T>(out IEnumerable<T> data) where T : class => ParentContext.TryGetLookupDataWithRefresh(out data);
        public ILibraryService CreateLibraryService(string server, int port) => ParentContext.CreateLibraryService(server, port);
        public IEnumerable<Version> GetInstalledServersVersions(string serverName, int portNumber) => ParentContext.GetInstalledServersVersions(serverName, portNumber);

        public void InvokeOnDecoratorFault(DecoratorFaultArgs e) => ParentContext.InvokeOnDecoratorFault(e);

        /// <summary>
        /// Handlers are added to and removed from the parent's event, so no handler list lives
        /// here; a handler added through this context stays attached to the parent until removed,
        /// even after this context is dropped.
        /// </summary>
        public event EventHandler<DecoratorFaultingArgs> OnDecoratorFaulting
        {
            add { ParentContext.OnDecoratorFaulting += value; }
            remove { ParentContext.OnDecoratorFaulting -= value; }
        }

        /// <summary>
        /// Likewise forwarded, so subscribers through any child of the same parent share one
        /// handler list.
        /// </summary>
        public event EventHandler<CacheRefreshEventArgs> OnCacheRefreshEvent
        {
            add { ParentContext.OnCacheRefreshEvent += value; }
            remove { ParentContext.OnCacheRefreshEvent -= value; }
        }

        public event EventHandler<DecoratorFaultArgs> OnDecoratorFault
        {
            add { ParentContext.OnDecoratorFault += value; }
            remove { ParentContext.OnDecoratorFault -= value; }
        }

        public void RetrieveFeatureSettings(Features feature) => ParentContext.RetrieveFeatureSettings(feature);

        /// <summary>The wrapped session was made for this context alone, so it ends with it.</summary>
        public void Dispose() => ParentContext.Dispose();
    }
}
