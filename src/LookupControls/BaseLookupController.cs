/*
 * Shared base for lookup controllers. It keeps a dirty flag that makes the interface's DataList
 * getter rebuild the list, and it listens to the context's cache refresh event between
 * initialisation and cleanup. It also holds a selected item that may be either a lookup object or
 * a full entity. The derived generic class adds lookup by id and hands the creation of new lookup
 * values to a provider supplied by concrete controllers.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public abstract class BaseLookupController<TServ, TKey, TUIObj, TBusObj> : BaseControllerBusinessObject<TServ, TKey, TUIObj>, IBaseLookupController
		where TServ : class, IServiceBase
		where TKey : class, ILookupKey
		where TUIObj : class, IUIObject<TKey>
		where TBusObj: class, IAggregateRoot
	{
		protected bool _isDataListDirty;
		private IUIObject _selectedItem; // will either be IUIObject<TKey> or an IUIEntity<T>

		protected override void OnInitializingController()
		{
			// Set before base initialisation runs so the flag is already in effect during it.
			OnResetDataSuppressResetContextContainer = true;
			base.OnInitializingController();
		}

		protected override void OnAfterInitializedController()
		{
			// Subscribed only after initialisation; Cleanup removes the handler only when
			// IsInitialised is true.
			Context.OnCacheRefreshEvent += OnCacheRefreshEvent;
			base.OnAfterInitializedController();
		}

		/// <summary>
		/// Does nothing by default; derived controllers override it to react to cache refreshes.
		/// </summary>
		protected virtual void OnCacheRefreshEvent(object sender, CacheRefreshEventArgs e)
		{
		}

		public bool IsDataListDirty { get { return _isDataListDirty; } }

		/// <summary>
		/// Clears the context's cached data for TKey and marks the list dirty, so the next read
		/// through IBaseLookupController.DataList rebuilds it.
		/// </summary>
		public void ForceRefreshData()
		{
			_isDataListDirty = true;
			Context.RefreshLookupDataCache<TKey>();
		}

		public bool RaiseListChangedEvents
		{
			get { return DataList.RaiseListChangedEvents; }
			set { DataList.RaiseListChangedEvents = value; }
		}

		bool IBaseLookupController.IsDataListDirty
		{
			get { return IsDataListDirty; }
		}

		object IBaseLookupController.DataList
		{
			get
			{
				if (IsDataListDirty)
				{
					ResetData();
				}
				// Cleared whether or not a reset happened, so a reset occurs at most once per
				// dirty marking.
				_isDataListDirty = false;
				return DataList;
			}
		}

        public event EventHandler SelectedItemRefreshed;
        protected void InvokeSelectedItemRefreshed()
        {
            if (SelectedItemRefreshed != null)
                SelectedItemRefreshed(this,EventArgs.Empty);
        }

		IUIObject IBaseLookupController.SelectedItemReference
		{
			get { return _selectedItem; }
			set { _selectedItem = value; }
		}

		/// <summary>
		/// Returns null when the selected item is a lookup object rather than an entity.
		/// </summary>
		protected IUIEntity<TBusObj> _SelectedItemEntity
		{
			get { return _selectedItem as IUIEntity<TBusObj>; }
		}

		/// <summary>
		/// Returns null when the selected item is an entity rather than a lookup object.
		/// </summary>
		protected IUIObject<TKey> _SelectedItemLookup
		{
			get { return _selectedItem as IUIObject<TKey>; }
		}

        protected override void Cleanup()
        {
            // Drops every subscriber so handlers are not kept alive by this controller.
            SelectedItemRefreshed = null;
            if (IsInitialised)
                Context.OnCacheRefreshEvent -= OnCacheRefreshEvent;
            base.Cleanup();
        }
    }

	public abstract class BaseLookupController<IServ, IKey, UIObj, IBusObj, IBusObjService> : BaseLookupController<IServ, IKey, UIObj, IBusObj>
			, ILookupController<IKey>
			where IServ : class, IServiceBase
			where IKey : class, ILookupKey
			where UIObj : class, IUIObject<IKey>
			where IBusObj : class, IAggregateRoot
			where IBusObjService : class, IServiceBase
	{
		public abstract IKey GetLookupById(int id, params object[] otherInfo);

		protected virtual void HandleRefreshLookup()
		{
			// Requires the selected item to be a lookup object with a non-null identity; it is
			// re-fetched by id and its business object replaced.
			_SelectedItemLookup.InjectBusinessObject(GetLookupById(_SelectedItemLookup.GetIdentity().Value));
		}

		internal virtual IProcessNewLookupProvider GetProcessNewLookupProvider(object targetRecord, string targetProperty)
		{
			// Null by default, which makes ProcessNewLookup do nothing.
			return null;
		}

		public void ProcessNewLookup(object targetRecord, string targetProperty, string newIdentifier, BeginNotificationRefreshMethod refreshDrillDown, Action<object, string> valueChanged = null)
		{
			var provider = GetProcessNewLookupProvider(targetRecord, targetProperty);
			// Returns silently when there is no provider or the provider has no behaviour.
			if (provider == null || provider.Behavior == null)
				return;

			provider.Behavior.Process(newIdentifier, refreshDrillDown, valueChanged);
		}
	}
} 
