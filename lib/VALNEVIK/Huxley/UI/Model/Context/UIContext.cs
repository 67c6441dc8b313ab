using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// A user's session with one open company file. Services are the classes of this program that
    /// implement the asked interface over the company file; one of each is kept per session.
    /// </summary>
    public class UIContext : IUIContext
    {
        private static readonly Lazy<Type[]> ServiceTypes = new Lazy<Type[]>(() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && (a == typeof(UIContext).Assembly || a.GetReferencedAssemblies().Any(r => r.FullName == typeof(UIContext).Assembly.FullName)))
            .SelectMany(a => a.GetTypes())
            .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(new[] { typeof(CompanyFileDatabase) }) != null)
            .ToArray());

        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private int _trackingSuspended;

        public UIContext(CompanyFileDatabase database, IUIViewPresenter presenter)
        {
            Database = database;
            Presenter = presenter;
            SessionStore = new SessionStore();
            Validation = new ObjectValidation();
        }

        public CompanyFileDatabase Database { get; }

        public IUIViewPresenter Presenter { get; }

        public ICompanyFileStore SessionStore { get; }

        public IUIObjectValidation Validation { get; }

        public CompanySettings Settings => Database.Single<CompanySettings>();

        public IUIProductProfile ProductProfile => Settings;

        public VALNEVIK.Huxley.API.Entities.IAccountingProperties AccountingProperties => Settings;

        public IUICompanySettings CompanySettings => Settings;

        public IUICompanyPreferences CompanyPreferences => Settings;

        public IUIUserPreferences UserPreferences => Settings;

        public IUICompanySendEmailProfile CompanySendEmailProfile => Settings;

        public bool IsReadOnly { get; set; }

        public bool IsOnlineFile => false;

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
            if (!_services.TryGetValue(typeof(T), out var service))
            {
                var type = ServiceTypes.Value.FirstOrDefault(typeof(T).IsAssignableFrom);
                service = type == null ? null : Activator.CreateInstance(type, Database);
                _services[typeof(T)] = service;
            }
            return service as T;
        }

        public bool TryGetLookupObject<T>(int id, out T value) where T : class, ILookupKey
        {
            value = Database.FindById<T>(id);
            return value != null;
        }

        public bool TryGetReferenceObject<T>(int id, out T value) where T : class, IBusinessObject
        {
            value = Database.Copy(Database.FindById<T>(id));
            return value != null;
        }
    }
}
