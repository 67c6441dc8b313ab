/*
 * The per-company-file session that screens and models share. Besides creating services through
 * IServiceCreator, it exposes settings, preferences, licence, user and company, a session store, a
 * presenter, and validation and change-tracking state. Lookup data is read through the TryGet
 * methods and cleared or refreshed by set type. Listeners learn of refreshes through
 * OnCacheRefreshEvent, whose args list the refreshed set types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.Utilities.ServiceContext;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// A user's session with one open company file: its settings and preferences, its services,
    /// cached lookups and the presenter that opens its screens.
    /// </summary>
    public interface IUIContext : IServiceCreator, IDisposable, VALNEVIK.Huxley.Utilities.OAuth.IOAuthResultProvider
    {
        IUIProductProfile ProductProfile { get; }
        IUIConfig Config { get; }
        System.Globalization.CultureInfo Culture { get; }
        IEnumerable<IUIDefaultAccount> DefaultAccounts { get; }
        VALNEVIK.Huxley.API.Entities.IAccountingProperties AccountingProperties { get; }
        ICompanyFileStore SessionStore { get; }
        IUICompanySettings CompanySettings { get; }
        IUICompanyPreferences CompanyPreferences { get; }
        UIViewType LinkedView { get; }
        /// <summary>
        /// CompanyPreferences and HuxleyCompanyPreferences are separate properties of the same
        /// type.
        /// </summary>
        IUICompanyPreferences HuxleyCompanyPreferences { get; }
        IUIUserPreferences UserPreferences { get; }
        IUICompanySendEmailProfile CompanySendEmailProfile { get; }
        IUIViewPresenter Presenter { get; }
        IUIObjectValidation Validation { get; }
        TrackPropertyChangeState TrackPropertyChangeState { get; }
        bool IsReadOnly { get; }
        bool IsOnlineFile { get; }
        bool IsStpPhase2 { get; }
        PayrollSetupStatus GetPayrollSetupStatus();
        bool IsLocalFile { get; }
        string VersionDescription { get; }
        /// <summary>
        /// Suspend and Restore form a pair by name; TrackPropertyChangeState exposes the tracking
        /// state that sits between them.
        /// </summary>
        void SuspendTrackingPropertyChanges();
        void RestoreTrackingPropertyChanges();
        bool VerifyReadOnlyStatus();
        /// <summary>
        /// The Try methods follow the bool-plus-out pattern: the return value tells whether value
        /// was found, so value should not be read when it is false.
        /// </summary>
        bool TryGetLookupObject<T>(int id, out T value) where T : class, ILookupKey;
        bool TryGetReferenceObject<T>(int id, out T value) where T : class, IBusinessObject;
        /// <summary>
        /// This overload also names the service type, which must be a business-object service for
        /// T.
        /// </summary>
        bool TryGetReferenceObject<T, TService>(int id, out T value) where T : class, IBusinessObject where TService : class, VALNEVIK.Huxley.API.Services.Core.IBusinessObjectService<T>;
        bool LoggedIntoCloud { get; set; }
        ILibraryService CreateLibraryService(string server, int port);
        System.Collections.Generic.IEnumerable<System.Version> GetInstalledServersVersions(string serverName, int portNumber);
        /// <summary>
        /// OnDecoratorFaulting carries DecoratorFaultingArgs, while OnDecoratorFault carries
        /// DecoratorFaultArgs, the type that InvokeOnDecoratorFault takes.
        /// </summary>
        event EventHandler<DecoratorFaultingArgs> OnDecoratorFaulting;
        /// <summary>Passes on to this context's listeners a failure heard from another context.</summary>
        void InvokeOnDecoratorFault(DecoratorFaultArgs e);
        event EventHandler<DecoratorFaultArgs> OnDecoratorFault;
        void RetrieveFeatureSettings(Features feature);
        event EventHandler<CacheRefreshEventArgs> OnCacheRefreshEvent;
        /// <summary>
        /// Both lookup-data methods hand back the whole set for T through an out IEnumerable and
        /// report success as a bool.
        /// </summary>
        bool TryGetLookupData<T>(out IEnumerable<T> data) where T : class;
        bool TryGetLookupDataWithRefresh<T>(out IEnumerable<T> data) where T : class;
        /// <summary>
        /// CompanyLicence and License are two separate properties of the same licence type.
        /// </summary>
        IUICompanyFileLicence CompanyLicence { get; }
        IUICompanyFileLicence License { get; }
        /// <summary>
        /// Each path method takes a create flag; the current-user, all-users, versioned and
        /// application-data paths are separate calls.
        /// </summary>
        string GetCurrentUserDocumentsPath(bool create);
        VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult GetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource);
        void SetOAuthResult(VALNEVIK.Huxley.Utilities.OAuth.OAuthResource resource, VALNEVIK.Huxley.Utilities.OAuth.AuthenticationResult result);
        ICompany Company { get; }
        IUser CurrentUser { get; }
        ICloudContext CloudContext { get; }
        string GetVersionedCurrentUserDocumentsPath(bool create);
        string GetVersionedAllUsersDocumentsPath(bool create);
        string GetCurrentUserApplicationDataPath(bool create);
        string GetAllUsersApplicationDataPath(bool create);
        ComplianceRegion ComplianceRegion { get; }
        Version Version { get; }
        /// <summary>
        /// Both take set types as params, the same values that CacheRefreshEventArgs.ChangeSet
        /// later reports.
        /// </summary>
        void ClearCache(params SetType[] setTypes);
        void RefreshCache(params SetType[] setTypes);
        void RefreshLookupDataCache<T>();
        bool IsNzComplianceRegion { get; }
        /// <summary>
        /// showWarning defaults to true; FeatureIsEnabledForCompany takes no such flag.
        /// </summary>
        bool FeatureIsEnabled(Features feature, bool showWarning = true);
        bool FeatureIsEnabledForCompany(Features feature);
        IUIOnlineRegistration OnlineRegistration { get; }
        VALNEVIK.Huxley.API.Entities.MerchantConfig.IInvoiceControls InvoiceControls { get; }
        VALNEVIK.Huxley.API.Enums.OnlinePayments.CustomerPaymentSurchargingRegistrationStatus CustomerPaymentSurchargingRegistrationStatus { get; }
        IHuxleyConfigurationSettings HuxleyConfigurationSettings { get; }
        /// <summary>
        /// Rule descriptors are read and set keyed by object Type.
        /// </summary>
        IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules(Type objectType);
        void SetObjectRules(Type objectType, IEnumerable<IUIBusinessRuleDescriptor> rules);
        IUIConnection Connection { get; }
        IUICache Cache { get; }
    }
}
