using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VALNEVIK.Huxley.Services.Core
{
    /// <summary>
    /// One company file: a JSON file on disk holding a table of records for each record type.
    /// Tables are read when first asked for and the whole file is written by Save.
    /// </summary>
    public partial class CompanyFileDatabase : VALNEVIK.Huxley.UI.API.Base.IUICompanyFile, VALNEVIK.Huxley.API.Core.ICompanyFile
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            NullValueHandling = NullValueHandling.Ignore
        });

        private readonly JObject _stored;
        private readonly Dictionary<Type, IList> _tables = new Dictionary<Type, IList>();
        private readonly object _lock = new object();

        private CompanyFileDatabase(string path, JObject stored)
        {
            FilePath = path;
            _stored = stored;
            _serialNumber = (string)(stored[typeof(VALNEVIK.Huxley.UI.Model.Context.CompanySettings).FullName] as JArray)?.FirstOrDefault()?["SerialNumber"];
        }

        /// <summary>The serial number the licence service had kept for the file when it was opened.</summary>
        private readonly string _serialNumber;

        public string FilePath { get; }

        public string FileName => Path.GetFileNameWithoutExtension(FilePath);

        /// <summary>A file the online service keeps ("CLOUD:" and its id), opened there; else a file on disk.</summary>
        public bool IsOnlineFile => OnlineId.HasValue;

        /// <summary>The online file's id, for a file the online service keeps.</summary>
        public Guid? OnlineId { get; private set; }

        public Guid Id => OnlineId ?? Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>().CompanyFileId;

        public VALNEVIK.Huxley.UI.API.Base.IUICompanyFileLicence Licence => _licence ?? (_licence = new VALNEVIK.Huxley.UI.Model.Context.CompanyFileLicence(Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>(), _serialNumber));

        private VALNEVIK.Huxley.UI.API.Base.IUICompanyFileLicence _licence;

        /// <summary>Reads the licence again from the file's settings, as an activation left them.</summary>
        public void RefreshLicence()
        {
            _licence = null;
        }

        public VALNEVIK.Huxley.UI.API.Base.IUICompanyFileApplication Application { get; } = new VALNEVIK.Huxley.UI.Model.Context.CompanyFileApplication();

        /// <summary>Cancels work started for this company file, such as fetching product messages.</summary>
        public System.Threading.CancellationTokenSource CancellationTokenSource { get; } = new System.Threading.CancellationTokenSource();

        public VALNEVIK.Huxley.UI.API.Base.IUIProductProfile ProductProfile => Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();

        public bool IsReadOnly => Licence.ReadOnlyStatus != VALNEVIK.Huxley.API.Security.Licensing.ReadOnlyStatus.None;

        public VALNEVIK.Huxley.UI.API.Base.IUIConnection Connection => new VALNEVIK.Huxley.UI.Model.Context.CompanyFileConnection(IsOnlineFile);

        /// <summary>The file is on this computer, so the library locator asked about it is this computer's.</summary>
        public bool IsConnectionToLocalServer => true;

        public int ServerLocatorPort => VALNEVIK.Huxley.UI.Framework.Utilities.ClientNetworkHelper.GetLocalServerLocatorPortNumber();

        /// <summary>The user signed in to this file; none until someone signs in.</summary>
        public VALNEVIK.Huxley.API.Entities.IUser CurrentUser { get; set; }

        public bool IsUserInRole(VALNEVIK.Huxley.API.Enums.SystemRoleId role)
        {
            return CurrentUser != null && Table<VALNEVIK.Huxley.Data.Role>().Any(r => r.SystemRoleId == role && CurrentUser.RoleIds.Contains(r.Id));
        }

        public event EventHandler<VALNEVIK.Huxley.UI.Framework.Utilities.CompanyFileClosingEventArgs> Closing;

        public event EventHandler Closed;

        public event EventHandler<VALNEVIK.Huxley.UI.API.Base.DecoratorFaultArgs> OnContextDecoratorFault;

        /// <summary>Asks the listeners whether the file may close (they may cancel), then writes it and ends the sign-in; false when it stayed open.</summary>
        public bool Close(bool force = true)
        {
            var closing = new VALNEVIK.Huxley.UI.Framework.Utilities.CompanyFileClosingEventArgs(force);
            Closing?.Invoke(this, closing);
            if (closing.Cancel)
            {
                return false;
            }
            Save();
            Logout();
            Closed?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void Logout()
        {
            CurrentUser = null;
        }

        /// <summary>A file on this computer is opened directly, never through a proxy service.</summary>
        public bool ProxyServiceRequired => false;

        public void Dispose()
        {
            Logout();
        }

        /// <summary>Drops the tables read from the file, so nothing of it stays in memory.</summary>
        public void Cleanup()
        {
            lock (_lock)
            {
                _tables.Clear();
            }
        }

        /// <summary>The sets live in the file's tables, which are always current; what the file keeps read from them, its licence, is read again.</summary>
        public void RefreshCache(params VALNEVIK.Huxley.API.Enums.SetType[] setTypes)
        {
            _licence = null;
        }

        /// <summary>Each session reads the online services' settings (invoicing, payments) from them; the file reads again the set it keeps of them.</summary>
        public void LoadDataCacheFromExternalServices()
        {
            RefreshCache(VALNEVIK.Huxley.API.Enums.SetType.OnlinePaymentRegistrationSetType);
        }

        public VALNEVIK.Huxley.API.Entities.IAccountingProperties AccountingProperties => Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();

        public VALNEVIK.Huxley.API.Entities.ICompany Company => Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();

        public VALNEVIK.Huxley.UI.API.Base.IUICompanyPreferences Preferences => new VALNEVIK.Huxley.UI.Model.Facades.Common.UICompanyPreferences(Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>());

        /// <summary>The file is opened straight from disk, not through a library server.</summary>
        public bool IsLocalFileAccess => !IsOnlineFile;

        public string LibraryPath => FilePath;

        public bool IsCheckedOutReadOnly => Licence.CheckedInOutReadOnly;

        /// <summary>Signs the user in to the file when the password is theirs; false when refused.</summary>
        public bool Login(string userName, string password)
        {
            try
            {
                CurrentUser = new VALNEVIK.Huxley.Services.Entities.UserService(this).Login(userName, password);
                SignedIn(userName, password);
                return true;
            }
            catch (VALNEVIK.Huxley.API.HuxleySecurityException)
            {
                return false;
            }
        }

        /// <summary>Signs in the active user linked to that online identity; false when there is none.</summary>
        public bool Login(string myUsername)
        {
            var user = new VALNEVIK.Huxley.Services.Entities.UserService(this).GetAllUsers().FirstOrDefault(u => u.IsActive && !string.IsNullOrEmpty(myUsername) && string.Equals(u.DecodedMydotIdentity, myUsername, StringComparison.OrdinalIgnoreCase));
            CurrentUser = user ?? CurrentUser;
            return user != null;
        }

        public Guid GetDataFileGuid() => Licence.DataFileGuid ?? Guid.Empty;

        /// <summary>The name an online copy of the file would be listed under: the company's name.</summary>
        public string GetCloudFileDisplayName() => Company.CompanyName ?? FileName;

        public VALNEVIK.Huxley.API.Core.ICompanyFile BusinessObject => this;

        public global::Huxley.Sync.Client.IFileSyncService GetFileSyncService() => new global::Huxley.Sync.Client.FileSyncService();

        public T GetService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase => CreateService<T>();

        public T CreateService<T>() where T : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase
        {
            return new VALNEVIK.Huxley.UI.Model.Facades.Common.UIContext(this, null).CreateService<T>();
        }

        /// <summary>Makes a new, empty company file; a file of that name must not exist yet.</summary>
        public static CompanyFileDatabase Create(string path)
        {
            if (File.Exists(path))
            {
                throw new IOException($"A company file named {Path.GetFileName(path)} exists already.");
            }

            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            var database = new CompanyFileDatabase(path, new JObject());
            // The new file keeps its settings, and so its own id, from the start.
            database.Single<VALNEVIK.Huxley.UI.Model.Context.CompanySettings>();
            database.Save();
            return database;
        }

        public static CompanyFileDatabase Open(string path)
        {
            if (VALNEVIK.Huxley.Utilities.Context.CompanyFileConstants.IsCloudFile(path))
            {
                // The online service's copy is worked on where the service keeps it.
                var id = Guid.Parse(path.Substring(VALNEVIK.Huxley.Utilities.Context.CompanyFileConstants.CloudFilePrefix.Length));
                var working = Collaboration.Services.OnlineCompanyFileStore.OpenOnline(id);
                return new CompanyFileDatabase(working, JObject.Parse(File.ReadAllText(working))) { OnlineId = id };
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"The company file {path} cannot be found.", path);
            }

            return new CompanyFileDatabase(path, JObject.Parse(File.ReadAllText(path)));
        }

        /// <summary>The records of one type, loaded from the file on first use.</summary>
        public IList<T> Table<T>() where T : class
        {
            lock (_lock)
            {
                if (!_tables.TryGetValue(typeof(T), out var table))
                {
                    var stored = _stored[typeof(T).FullName] as JArray;
                    table = stored == null ? new List<T>() : stored.ToObject<List<T>>(Serializer);
                    _tables[typeof(T)] = table;
                }
                return (IList<T>)table;
            }
        }

        /// <summary>The single settings record of a type, made on first use.</summary>
        public T Single<T>() where T : class, new()
        {
            var table = Table<T>();
            if (table.Count == 0)
            {
                table.Add(new T());
            }
            return table[0];
        }

        /// <summary>
        /// The next free id of a record type: one more than the highest stored. Business events of
        /// every kind share one run of ids, as src names a transaction by its id alone.
        /// </summary>
        public int NextId<T>() where T : class
        {
            var records = typeof(API.Entities.IBusinessEventBase).IsAssignableFrom(typeof(T)) ? FindAll<API.Entities.IBusinessEventBase>() : (IEnumerable<object>)Table<T>();
            var ids = records.Select(r => r is API.Core.IBusinessObject stored ? stored.Id : (int)r.GetType().GetProperty("Id").GetValue(r)).ToList();
            return ids.Count == 0 ? 1 : ids.Max() + 1;
        }

        /// <summary>Finds a record of any loaded or stored table that is a T and has the id.</summary>
        public T FindById<T>(int id) where T : class
        {
            foreach (var type in RecordTypes().Where(t => typeof(T).IsAssignableFrom(t)))
            {
                var table = (IList)GetType().GetMethod(nameof(Table)).MakeGenericMethod(type).Invoke(this, null);
                var found = table.OfType<API.Core.IBusinessObject>().FirstOrDefault(r => r.Id == id);
                if (found != null)
                {
                    return found as T;
                }
            }
            return null;
        }

        /// <summary>Every record of the loaded or stored tables that is a T.</summary>
        public List<T> FindAll<T>() where T : class
        {
            return RecordTypes().Where(t => typeof(T).IsAssignableFrom(t))
                .SelectMany(t => ((IList)GetType().GetMethod(nameof(Table)).MakeGenericMethod(t).Invoke(this, null)).OfType<T>())
                .ToList();
        }

        /// <summary>A detached copy of a record, so edits reach the file only when saved.</summary>
        public T Copy<T>(T record) where T : class
        {
            if (record == null)
            {
                return null;
            }
            var copy = JToken.FromObject(record, Serializer).ToObject(record.GetType(), Serializer);
            return (T)copy;
        }

        public void Save()
        {
            lock (_lock)
            {
                foreach (var table in _tables)
                {
                    _stored[table.Key.FullName] = JArray.FromObject(table.Value, Serializer);
                }

                var temp = FilePath + ".tmp";
                File.WriteAllText(temp, _stored.ToString(Formatting.Indented));
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
                File.Move(temp, FilePath);
            }
            if (OnlineId.HasValue)
            {
                Collaboration.Services.OnlineCompanyFileStore.Keep(OnlineId.Value);
            }
        }

        /// <summary>The types of the loaded and stored tables, read under the lock as another thread may be loading a table.</summary>
        private IEnumerable<Type> RecordTypes()
        {
            lock (_lock)
            {
                var stored = _stored.Properties().Select(p => typeof(CompanyFileDatabase).Assembly.GetType(p.Name)).Where(t => t != null);
                return _tables.Keys.Concat(stored).Distinct().ToList();
            }
        }
    }
}
