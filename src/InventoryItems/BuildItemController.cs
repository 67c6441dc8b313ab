/*
 * Drives the build-item event editor through a cached BuildItemsContext, which loads existing or
 * reversal events and creates new ones. When the mode is Add and the entity type is
 * IAutoBuildItemComponent, a new event is pre-filled from the auto-build list in the first
 * parameter, unless ResetDoneOnce has been set. SetupAutoBuildItem must run once DataRecord holds
 * that event, because it links each line to its component and builds the memo. New records take
 * their date from the session store, and each successful save writes the saved date back. The
 * remaining members expose lock-date, editability and location flags to the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Framework.BusinessRules;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
	public class BuildItemController :
		BaseControllerEvent<IIntBuildItemEventService, IBuildItemEvent, UIBuildItem>
	{
		private BuildItemsContext _buildItemContext;
		private ItemLookupController _itemController;
		private IPresentationLocationService _locationService;
		private string _lastEventIdRead;
		private bool _resetDoneOnce;
		/// <summary>
		/// Location id assigned to every line by SetDefaultLocation when the company has a single
		/// location.
		/// </summary>
		private int _singleLocationID = 1;

		public BuildItemController()
		{
		}
		
		public BuildItemsContext Context
		{
			// The context is resolved once and cached, wrapping the base context if it is not
			// already a BuildItemsContext.
			get { return _buildItemContext ?? (_buildItemContext = (base.Context as BuildItemsContext ?? new BuildItemsContext(base.Context))); }
		}

		protected override void OnAfterDataRecordCreated(UIBuildItem dataRecord)
		{
			base.OnAfterDataRecordCreated(dataRecord);
			if (dataRecord == null)
			{
				return;
			}
			// Every newly created record starts with the last saved date, or today if the session
			// holds none.
			dataRecord.DateOccurred = LastUsedDateOccurred;
			if (EntInfo.Mode == EditMode.Add)
			{
				dataRecord.InventoryJournalNo = null;
				return;
			}
			if (EntInfo.Mode == EditMode.Edit)
			{
				// The first parameter is parsed from its string form. For example, "17" loads item
				// 17 into the record, while text that is not numeric leaves the record unchanged.
				if (((object[])EntInfo.Parameters).Length != 0)
				{
					int value;
					if (int.TryParse(((object[])EntInfo.Parameters)[0].ToString(), out value))
					{
						dataRecord.InjectBusinessObject(ObjectService.GetItemById(value));
					}
				}
			}
		}

		protected override void OnAfterDataRecordLoaded(UIBuildItem dataRecord)
		{
			base.OnAfterDataRecordLoaded(dataRecord);
			// Stores the loaded date as the original, so that later date edits can be compared
			// against it.
			dataRecord.SetOriginalDateOccurred(dataRecord.DateOccurred);
		}

		protected override void SaveChangesOnAfterSaveSuccess()
		{
			base.SaveChangesOnAfterSaveSuccess();
			LastUsedDateOccurred = DataRecord.DateOccurred;
		}

		public override IBuildItemEvent GetDataObject()
		{
			if (EntInfo.Id == null)
			{
				return null;
			}
			IBuildItemsContainer container;
			// Reversal mode loads the reversal container rather than the stored event, both keyed
			// by EntInfo.Id converted to an int.
			if (InReversalMode)
            {
				container = Context.GetReversalContainerObjectById(Convert.ToInt32(EntInfo.Id));
			}
			else 
			{
				container = Context.GetBuildItemsContainerObjectById(Convert.ToInt32(EntInfo.Id));
			}
            
			if (container == null || container.BuildItem == null)
			{
				throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);
			}
			return container.BuildItem;
		}
		
		public override IBuildItemEvent GetNewItem()
		{
			IBuildItemsContainer container;
			if (EntInfo.Mode == EditMode.Add)
			{
				// The auto-build container is used only until ResetDoneOnce is set to true; after
				// that, Add mode always gets a plain new container.
				if (EntInfo.EntityType == typeof(IAutoBuildItemComponent) && !_resetDoneOnce)
				{
					var itemToBuild = (IList<IAutoBuildItemSummary>)((object[])EntInfo.Parameters)[0];
					container = Context.GetAutoBuildItemNewContainerObject(itemToBuild);
				}
				else 
				{
					container = Context.GetNewBuildItemContainerObject();	
				}
			}
			else 
			{
				container = Context.GetNewBuildItemContainerObject();
			}
			
			if (container == null || container.BuildItem == null)
			{
				throw new HuxleyUIException(UIExceptionCode.ObjectNotFound);
			}
			return container.BuildItem;
		}

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
		{
			base.SetContainerWithObjectsToProcess(container, results);
			var buildItemsContainer = container as IBuildItemsContainer;
			if (buildItemsContainer == null)
			{
				return;
			}
			// An event already in the container is left as it is, and nothing is added when the
			// record cannot save.
			if (buildItemsContainer.BuildItem != null)
			{
				return;
			}
			if (!DataRecord.CanPerformSave)
			{
				return;
			}

			buildItemsContainer.BuildItem = DataRecord.BusinessObject;
			var dataRecordWithLocal = DataRecord as IUIValidatableLocal;
			if (dataRecordWithLocal != null)
			{
				// Local validation results from the record are appended to the shared list that
				// the base class collects.
				results.AddRange(dataRecordWithLocal.ValidationResultsLocal());
			}
		}
		
		public void SetupAutoBuildItem()
		{
			if (EntInfo.Mode == EditMode.Add)
			{
				if (EntInfo.EntityType == typeof(IAutoBuildItemComponent))
				{
					DataRecord.isFromAutoBuild = true;
					IBuildItemsContainer buildItemsContainer = Context.GetContainerObject();

					StringBuilder memoText = new StringBuilder("Build; ");
					var AutoBuildItemList = buildItemsContainer.AutoBuildItemComponents;

					// UIBuildItemLineList and BuildItemLineContainers are read by the same index,
					// so both must hold the lines in the same order.
					for (int i = 0; i < DataRecord.UIBuildItemLineList.Count; i++)
					{
						var buildItemLine = DataRecord.UIBuildItemLineList[i];

						var autoBuild = AutoBuildItemList.Where(x => x.ItemId == buildItemLine.ItemId)
													.FirstOrDefault();

						var itemLineContainer = buildItemsContainer.BuildItemLineContainers[i];
						if (autoBuild != null)
						{
							buildItemLine.AutoBuildItemComponent = autoBuild;
						}
						
						buildItemLine.SetupItemLookup(itemLineContainer);

						// Each line adds its count and item number to the memo. For example,
						// counts 2.5 and 1 for items A1 and B2 give "Build; 2.5 A1, 1 B2, " before
						// the last comma is removed.
						memoText.Append(buildItemLine.UnitCount.ToString("#########0.##") + " ");
						memoText.Append(buildItemLine.ItemLookup.ItemNumber + ", ");
						
					}
					if (memoText.Length > 0)
					{
						memoText.Remove(memoText.ToString().LastIndexOf(','), 1);
					}
					// A memo of 256 characters or more is replaced with a generic text.
					DataRecord.Memo = memoText.Length < 256 ? memoText.ToString() : "Build Items";
					// The record is marked clean after these programmatic changes, so IsDirty
					// reports only edits made afterward.
					DataRecord.IsDirty = false;
					return;
				}
			}
			DataRecord.isFromAutoBuild = false;
		}

		public IList FilterEditorList(IList<UIItemLookup> itemList)
		{
			if (itemList != null)
			{
				// Only inventoried items are kept, and a null list gives null.
				return itemList.Where(x => x.BusinessObject.IsInventoried).ToList();	
			}
			
			return null;
		}

		public UIItemLookup GetUIItemLookupById(int id)
		{
			if (_itemController == null)
			{
				// The lookup controller is created on first use and shares this controller's
				// context.
				_itemController = (ItemLookupController)Activator.CreateInstance(typeof(ItemLookupController));
				_itemController.InitializeController(Context);
			}

			var item = _itemController.GetLookupById(id, null);
			return new UIItemLookup(item);
		}
		
		public bool IsDirty
		{
			get
			{
				if (!IsDataRecordLoaded)
				{
					return false;
				}
				return DataRecord.IsDirty;
			}
		}
		
		public IList<IUIValidationResult> ValidateOptions()
		{
			// Runs the service's own validation on the business object and wraps each result with
			// its property name for display.
			var results = ((IValidator)ObjectService).Validate(DataRecord.BusinessObject).ToList();
			List<IUIValidationResult> uiValidationResults = new List<IUIValidationResult>();
			foreach (var result in results)
			{
				uiValidationResults.Add(new UIValidationResult((IUIValidatable)DataRecord, result.PropertyName, result));
			}
			return uiValidationResults;
		}

		protected override void OnAfterLoadReversal(UIBuildItem orginal)
		{
			base.OnAfterLoadReversal(orginal);
			// A reversal starts without a journal number.
			DataRecord.InventoryJournalNo = null;
		}

		public string EventIdRead
		{
			get
			{
				// The event id is read from the container once and cached until ResetEventId
				// clears it.
				if (_lastEventIdRead == null && IsDataRecordLoaded)
				{
					var buildItemsContainer = Context.GetContainerObject();
					_lastEventIdRead = buildItemsContainer.BuildItemEventId;	
				}
				return _lastEventIdRead;
			}
		}

		public void ResetEventId() 
		{ 
			_lastEventIdRead = null; 
		}

		public bool ResetDoneOnce
		{
			get { return _resetDoneOnce; }
			set { _resetDoneOnce = value; }
		}

		public bool ChangeableTransactions
		{
			get { return CompanyPreferences.ChangeableTransactions && IsFinanciallyEditable; }
		}

		public bool IsFinanciallyEditable
		{
			get { return DataRecord != null && Context.GetContainerObject().IsFinanciallyEditable; }
		}

		public bool MultiLocation 
		{ 
			get 
			{ 
				// The form is multi-location only for this product code and when the location
				// service reports more than one location.
				return ProductCode == ProductCode.VALNEVIKAccountRight && GotMoreThanOneLocation(); 
			} 
		}
		
		public bool HasLockDate 
		{
			get {return CompanyPreferences.LockDate.HasValue; }
		}

		public DateTime LockDate 
		{
			get {return CompanyPreferences.LockDate.GetValueOrDefault(); } 
		}

		public DateTime LastUsedDateOccurred
		{
			get
			{
				// Falls back to today's date for the client when no date has been saved in this
				// session.
				return SessionStore.GetDateTime(StoreKeys.BuildItemLastUsedDateOccurred, DateUtility.TodayForClient());
			}
			set
			{
				SessionStore.SetDateTime(StoreKeys.BuildItemLastUsedDateOccurred, value);
			}
		}

		public bool IsInLockPeriod
		{
			get 
			{
				if (HasLockDate)
				{
					if (EntInfo.Mode != EditMode.Add)
					{
						// A record in Add mode is never in the lock period; an existing record is
						// locked when its date falls on or before the lock date.
						return DataRecord.DateOccurred <= LockDate;
					}
				}
				return false;
			}
		}

		public void SetDefaultLocation() 
		{ 
			if(!MultiLocation)
			{ 
				// With a single location, every line is set to location id 1.
				DataRecord.UIBuildItemLineList.ToList().ForEach(x => x.BusinessObject.LocationId = _singleLocationID); 
			} 
		}

		private bool GotMoreThanOneLocation()
		{
			if (_locationService == null)
			{
				// The location service is created on first use and reused afterward.
				_locationService = Context.CreateService<IPresentationLocationService>(false);
			}
			return _locationService.IsMultiLocation();
		}	
	}
}
