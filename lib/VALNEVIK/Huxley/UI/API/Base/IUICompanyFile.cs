/*
 * A company file seen from the screens. It covers its licence, product profile, connection
 * details, read-only and local or online status, current user, company and preferences. It also
 * carries the open, close and login lifecycle and cache refreshes, and hands out services through
 * GetService and CreateService.
 */
namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A company file as the screens know it.</summary>
    public interface IUICompanyFile
    {
        System.Guid Id { get; }
        bool IsOnlineFile { get; }
        IUICompanyFileLicence Licence { get; }
        IUIProductProfile ProductProfile { get; }
        bool IsReadOnly { get; }
        IUIConnection Connection { get; }
        bool IsConnectionToLocalServer { get; }
        int ServerLocatorPort { get; }
        IUICompanyFileApplication Application { get; }
        System.Threading.CancellationTokenSource CancellationTokenSource { get; }
        bool IsUserInRole(VALNEVIK.Huxley.API.Enums.SystemRoleId role);
        /// <summary>
        /// Close takes a force flag that defaults to true and returns a bool. Closing carries
        /// CompanyFileClosingEventArgs, while Closed carries plain EventArgs.
        /// </summary>
        bool Close(bool force = true);
        event System.EventHandler<VALNEVIK.Huxley.UI.Framework.Utilities.CompanyFileClosingEventArgs> Closing;
        event System.EventHandler Closed;
        event System.EventHandler<DecoratorFaultArgs> OnContextDecoratorFault;
        void Logout();
        void Cleanup();
        void RefreshLicence();
        /// <summary>
        /// Takes any number of set types, the same SetType values that CacheRefreshEventArgs
        /// reports.
        /// </summary>
        void RefreshCache(params VALNEVIK.Huxley.API.Enums.SetType[] setTypes);
        void LoadDataCacheFromExternalServices();
        VALNEVIK.Huxley.API.Entities.IAccountingProperties AccountingProperties { get; }
        VALNEVIK.Huxley.API.Entities.ICompany Company { get; }
        VALNEVIK.Huxley.API.Entities.IUser CurrentUser { get; }
        IUICompanyPreferences Preferences { get; }
        bool IsLocalFileAccess { get; }
        string LibraryPath { get; }
        System.Guid GetDataFileGuid();
        string GetCloudFileDisplayName();
        bool IsCheckedOutReadOnly { get; }
        /// <summary>
        /// Two Login overloads: one takes a user name and password, the other a user name only.
        /// </summary>
        bool Login(string userName, string password);
        bool Login(string myUsername);
        VALNEVIK.Huxley.API.Core.ICompanyFile BusinessObject { get; }
        global::Huxley.Sync.Client.IFileSyncService GetFileSyncService();
        T GetService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
        T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase;
    }
}
