/*
 * Base for UI controllers. It binds a controller to a UI context and entity info, exposes settings
 * taken from that context, builds UI models and child controllers, and raises property-change
 * notifications. InitializeController must run before most members can be used: Context throws
 * until then and again after Dispose, while the settings properties return null or defaults
 * instead. The model builders fetch business objects through the context or a service and wrap
 * them in the requested UI type by reflection. A static table of dependent properties per type is
 * built once from the loaded assemblies, so one change notification reaches every property that
 * depends on it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.ModelProperties;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public class BaseController : IController, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by InitializeController and ReinitializeController, and reset to EntityInfo.Empty on
        /// dispose.
        /// </summary>
        private EntityInfo _entInfo;
        /// <summary>
        /// Null before initialization and after dispose. Members then either throw through Context
        /// or fall back to null or defaults.
        /// </summary>
        private IUIContext _context;
        private bool _initialized;
        /// <summary>
        /// Owned by this controller, since Dispose(true) disposes it. Nothing here assigns it, so
        /// derived controllers set it.
        /// </summary>
        protected IPresentationController _presentationController;

        /// <summary>
        /// Keyed by concrete controller type. Each value lazily yields the property-dependency map
        /// that InvokePropertyChanged uses, and the table is filled once in the static constructor.
        /// </summary>
        private static readonly IDictionary<Type, Lazy<Dependants>> DependantsList;

        #region [IController]

        /// <summary>
        /// Uses EntityInfo.Empty, for controllers that aren't tied to a particular entity.
        /// </summary>
        public void InitializeController(IUIContext context)
        {
            // Create with empty entinfo
            InitializeController(context, EntityInfo.Empty);
        }

        /// <summary>
        /// Runs three hooks in a fixed order so derived classes can act at each stage.
        /// OnInitializingController sees the old state, with no context on the first call.
        /// OnBeforeInitializedController sees the new context and entity while IsInitialised is
        /// still false. OnAfterInitializedController runs once IsInitialised is true.
        /// </summary>
        public void InitializeController(IUIContext context, EntityInfo entityInfo)
        {
            // A null context throws before any hook runs or any state changes; entityInfo itself
            // isn't checked.
            if (context == null)
            {
                throw new HuxleyUIException(UIExceptionCode.UIContextIsNull);
            }

            // do work before initialize
            this.OnInitializingController();

            // proceed regardless
            _entInfo = entityInfo;
            _context = context;

            // do work after initialize, before initialized
            this.OnBeforeInitializedController();

            // afterwards initialize
            _initialized = true;

            // do work after initialize, after initialized.
            this.OnAfterInitializedController();
        }

        /// <summary>
        /// Reinitialize controller with new EntityInfo
        /// </summary>
        /// <param name="eInfo"></param>
        public virtual void ReinitializeController(EntityInfo eInfo)
        {
            // Only the entity changes: the context stays, IsInitialised isn't touched, and none of
            // the three initialization hooks run, only OnAfterControllerReinitialized.
            _entInfo = eInfo;
            this.OnAfterControllerReinitialized();
        }

        protected virtual void OnAfterControllerReinitialized()
        {
        }

        protected virtual void OnBeforeInitializedController()
        {
        }

        protected virtual void OnAfterInitializedController()
        {
        }

        protected virtual void OnInitializingController()
        {
        }

        public bool IsInitialised
        {
            get { return _initialized; }
        }

        public EntityInfo EntInfo
        {
            get { return _entInfo; }
        }

        public ComplianceRegion ComplianceRegion
        {
            // Falls back to AU when there is no product profile, including before initialization.
            get { return this.ProductProfile == null ? ComplianceRegion.AU : this.ProductProfile.ComplianceRegion; }
        }

        public ProductCode ProductCode
        {
            get { return this.ProductProfile == null ? ProductCode.None : this.ProductProfile.ProductCode; }
        }

        public virtual IUIProductProfile ProductProfile
        {
            get
            {
                return _context?.ProductProfile;
            }
        }

        public ICompanyFileStore SessionStore
        {
            get
            {
                // Checks the field first because the Context property throws when no context is
                // set, so an uninitialized controller yields null here.
                return _context == null ? null : this.Context.SessionStore;
            }
        }

        public IUIContext Context
        {
            get
            {
                // Unlike the settings properties, this throws instead of returning null, both
                // before InitializeController and after Dispose.
                if (_context == null)
                {
                    throw new HuxleyUIException(UIExceptionCode.UIContextIsNull);
                }
                return _context;
            }
        }

        public IPresentationController ViewController
        {
            get { return _presentationController; }
        }

        public virtual bool ShowCurrency
        {
            get { return this.CompanyPreferences != null && this.CompanyPreferences.UseMultiCurrency2; }
        }

        public bool IsForeignCurrency(string currencyCode)
        {
            // Goes through Context, so it throws when the controller has no context.
            var localCurrency = this.Context.CompanySettings.LocalCurrencyFormat.CurrencyCode;
            // Blank or null codes count as local. String.Equals compares ordinally, so with local
            // AUD, USD gives true and AUD or null gives false.
            return !String.IsNullOrWhiteSpace(currencyCode) && !String.Equals(currencyCode, localCurrency);
        }

        public IUICompanyPreferences CompanyPreferences
        {
            get { return _context == null ? null : _context.CompanyPreferences; }
        }

        public IUICompanySettings CompanySettings
        {
            get { return _context == null ? null : _context.CompanySettings; }
        }

        public IUIUserPreferences UserPreferences
        {
            get { return _context == null ? null : _context.UserPreferences; }
        }

        public IUICompanySendEmailProfile CompanySendEmailProfile
        {
            get { return _context == null ? null : _context.CompanySendEmailProfile; }
        }

        /// <summary>
        /// With no context the controller counts as read-only.
        /// </summary>
        public bool IsReadOnly => _context == null || _context.IsReadOnly;

        /// <summary>
        /// With no context the controller doesn't count as an online file.
        /// </summary>
        public bool IsOnlineFile => _context != null && _context.IsOnlineFile;
        #endregion

        #region [IDisposable]

        /// <summary>
        /// Set by Dispose(bool) on every call; checked by ThrowIfDisposed and exposed through
        /// Disposed.
        /// </summary>
        private bool _disposed;

        protected virtual void Cleanup()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Managed cleanup runs once. The Cleanup hook goes first, so derived classes can still use
        /// the context and the presentation controller. Then the exception handler is dropped, the
        /// presentation controller is disposed, and entity and context are reset. Later calls skip
        /// this block.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    this.Cleanup();
                    this.DefaultExceptionHandler = null;

                    if (_presentationController != null)
                    {
                        _presentationController.Dispose();
                    }

                    _entInfo = EntityInfo.Empty;
                    _context = null;

                }
            }
            _disposed = true;
        }

        /// <summary>
        /// Derived members can call this to refuse work after Dispose; the exception carries the
        /// concrete controller's type name.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException(this.GetType().ToString(), "Object already disposed");
            }
        }

        public bool Disposed
        {
            get { return _disposed; }
        }
        #endregion

        // create a generic list based on IDO object list
        protected UIModelListToConstruct ConstructUIModelList<IDOToConvert, UIModelListToConstruct, UIObjToConstruct>(IEnumerable<IDOToConvert> objList)
            where IDOToConvert : class
            where UIModelListToConstruct : class, IUIObjectList<UIObjToConstruct, IDOToConvert>
            where UIObjToConstruct : class, IUIObject<IDOToConvert>
        {
            // Null input gives null, not an empty list. Otherwise the list type needs a public
            // constructor that accepts the sequence, or Activator.CreateInstance throws
            // MissingMethodException.
            if (objList != null)
            {
                return Activator.CreateInstance(typeof(UIModelListToConstruct), objList) as UIModelListToConstruct;
            }
            return null;
        }

        protected UIModelListToConstruct ConstructUIModelList<IDOToConvert, UIModelListToConstruct, UIObjToConstruct>()
            where IDOToConvert : class
            where UIModelListToConstruct : class, IUIModelList<UIObjToConstruct, IDOToConvert>
            where UIObjToConstruct : class, IUIObject<IDOToConvert>
        {
            // Needs a public parameterless constructor on the list type; Activator throws if there
            // isn't one.
            return Activator.CreateInstance(typeof(UIModelListToConstruct)) as UIModelListToConstruct;
        }

        // create a generic object based on an IDO object
        protected UIModelToConstruct ConstructUIModel<IDOToConvert, UIModelToConstruct>(IDOToConvert objRecord)
            where IDOToConvert : class
            where UIModelToConstruct : class, IUIObject<IDOToConvert>
        {
            if (objRecord != null)
            {
                // The UI type must have a public constructor taking the business object; a null
                // record gives null without using reflection.
                return Activator.CreateInstance(typeof(UIModelToConstruct), objRecord) as UIModelToConstruct;
            }
            return null;
        }

        protected UIModelToConstruct ConstructUIModelFromLookup<IDOToConvert, UIModelToConstruct>(int? id)
            where IDOToConvert : class, ILookupKey
            where UIModelToConstruct : class, IUIObject<IDOToConvert>
        {
            // Zero is treated like null: the result is null and no lookup happens.
            if (id == null || id == 0)
            {
                return null;
            }

            IDOToConvert obj;
            // Context throws if the controller is uninitialized; a failed lookup also yields null.
            if (this.Context.TryGetLookupObject(id.Value, out obj))
            {
                var uiobj = this.ConstructUIModel<IDOToConvert, UIModelToConstruct>(obj);
                (uiobj as IUIContextInjector)?.SetContext(this.Context);
                return uiobj;
            }

            return null;
        }

        protected UIModelToConstruct ConstructUIModelFromReferenceObject<IDOToConvert, UIModelToConstruct>(int? id)
            where IDOToConvert : class, IBusinessObject
            where UIModelToConstruct : class, IUIObject<IDOToConvert>
        {
            if (id == null || id == 0)
            {
                return null;
            }

            IDOToConvert obj;
            // Same flow as the lookup variant, but the object is resolved through the context's
            // reference objects.
            if (this.Context.TryGetReferenceObject(id.Value, out obj))
            {
                var uiobj = this.ConstructUIModel<IDOToConvert, UIModelToConstruct>(obj);
                (uiobj as IUIContextInjector)?.SetContext(this.Context);
                return uiobj;
            }

            return null;
        }

        protected UIModelToConstruct ConstructUIModel<IServ, IDOToConvert, UIModelToConstruct>(int id)
            where IServ : class, IBusinessObjectService<IDOToConvert>
            where IDOToConvert : class, IAggregateRoot
            where UIModelToConstruct : class, IUIObject<IDOToConvert>
        {

            // A new service instance is requested on each call, and a null service or a missing
            // item both give null. The resulting model isn't given the context here, unlike the
            // lookup variants; SetupUIModel can attach it.
            var service = this.Context.CreateService<IServ>();
            if (service == null)
            {
                return null;
            }

            var bo = service.GetItemById(id);
            if (bo == null)
            {
                return null;
            }

            return this.ConstructUIModel<IDOToConvert, UIModelToConstruct>(bo);
        }

        //use this for creating a new single object, that has no business object
        protected UIModelToConstruct ConstructUIModel<IDOToConvert, UIModelToConstruct>()
            where IDOToConvert : class
            where UIModelToConstruct : class, IUIObject<IDOToConvert>
        {
            // Unlike the Activator-based overloads, a missing public parameterless constructor
            // returns null instead of throwing.
            var constructor = typeof(UIModelToConstruct).GetConstructor(Type.EmptyTypes);

            if (constructor != null)
            {
                return constructor.Invoke(null) as UIModelToConstruct;
            }

            return null;
        }

        protected virtual void SetupUIModel(IUIObject entity)
        {
            if (entity == null)
            {
                return;
            }

            // Context throws when no context is set, so this must run after InitializeController.
            entity.SetContext(this.Context);
        }

        protected virtual void SetupUIModel(IUIModelList entityList)
        {
            if (entityList == null)
            {
                return;
            }
            entityList.SetContext(this.Context);
        }

        #region Construct new controller
        protected ControllerToConstruct ConstructController<ControllerToConstruct>() where ControllerToConstruct : class, IController
        {
            // Requires a public parameterless constructor; the new controller is initialized with
            // this controller's context.
            var newControler = Activator.CreateInstance(typeof(ControllerToConstruct)) as ControllerToConstruct;
            if (newControler != null)
            {
                var eInfo = EntityInfo.Empty;
                // Entity info carries over only when the new controller is exactly this
                // controller's type. A derived or different type starts with EntityInfo.Empty.
                if (typeof(ControllerToConstruct) == this.GetType())
                {
                    eInfo = this.EntInfo;
                }
                newControler.InitializeController(this.Context, eInfo);
                return newControler;
            }
            return null;
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Runs once, before the type is first used. It scans this assembly plus the dependant
        /// assemblies and builds the lazy per-type dependency table.
        /// </summary>
        static BaseController()
        {
            var controllerType = typeof(BaseController);
            var assemblies = new List<Assembly>() { controllerType.Assembly };
            assemblies.AddRange(Dependants.LoadDependantAssemblies());
            DependantsList = Dependants.GetDependantsLookup(controllerType, assemblies);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void InvokePropertyChanged(object sender, string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance. No dependency work is done when there are no listeners.
            var pc = this.PropertyChanged;
            if (pc != null)
            {
                // The concrete type must be a key in DependantsList, or the dictionary indexer
                // throws KeyNotFoundException. The Lazy value builds the map on the first
                // notification.
                var dependants = BaseController.DependantsList[this.GetType()].Value;

                var propertiesToNotify = new List<string>() { propertyName };
                // The changed property is raised first, then its dependants depth-first, always
                // with this controller as the sender.
                FlattenDependantProperties(propertyName, dependants, propertiesToNotify);

                foreach (var changedProperty in propertiesToNotify)
                {
                    pc(this, new PropertyChangedEventArgs(changedProperty));
                }
            }
        }

        /// <summary>
        /// Recursively adds every transitive dependant, and the Contains check stops cycles and
        /// duplicates. With A→B, B→C, C→A and a change to A, the list becomes A, B, C, and
        /// recursion ends when C points back to A.
        /// </summary>
        private static void FlattenDependantProperties(string propertyName, Dependants dependants, List<String> dependentProperties)
        {
            foreach (var dependant in dependants.GetDependants(propertyName))
            {
                if (!dependentProperties.Contains(dependant))
                {
                    dependentProperties.Add(dependant);
                    FlattenDependantProperties(dependant, dependants, dependentProperties);
                }
            }
        }

        #endregion

        internal IUIViewPresenter Presenter
        {
            get
            {
                // Context itself throws UIContextIsNull when none is set, so an uninitialized
                // controller reports that code rather than UIPresenterIsNull.
                var context = this.Context;
                if (context == null || context.Presenter == null)
                {
                    throw new HuxleyUIException(UIExceptionCode.UIPresenterIsNull);
                }

                return context.Presenter;
            }
        }

        #region IControllerExceptionHandler

        public virtual bool HandlePerformActionException(Exception exception)
        {
            return false;
        }

        /// <summary>
        /// Cleared on Dispose. Returning true from it marks an exception as handled.
        /// </summary>
        public Func<Exception, bool> DefaultExceptionHandler { get; set; }

        protected virtual bool PerformActionWithDefaultExceptionHandler(Func<bool> action)
        {
            try
            {
                return action.Invoke();
            }
            catch(Exception ex)
            {
                // A handler returning true turns the exception into a false result. A null handler
                // or a false answer rethrows with a bare throw, keeping the original stack trace.
                if (this.DefaultExceptionHandler?.Invoke(ex) == true)
                {
                    return false;
                }
                throw;
            }
        }

        #endregion

    }
}
