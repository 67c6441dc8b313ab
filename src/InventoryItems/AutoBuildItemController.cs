/*
 * Loads auto-build item summaries on a background worker, choosing which items to load from the
 * first element of EntInfo.Parameters, read as an object array. A list of IBuildOrBuySummary
 * limits the load to those item ids, and once loading completes each row copies its quantity and
 * location from the matching entry. An int loads only that item with a quantity of 1, and anything
 * else loads every summary sorted by item number. The completion handler raises DataListLoaded
 * after this seeding, and GetComponentListSummary and ClearBuiltCount work on the loaded rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
	public class AutoBuildItemController : BaseControllerBusinessObject<IPresentationInventoryService, IAutoBuildItemSummary, UIAutoBuildItemSummary>
	{
		public event EventHandler DataListLoaded;
		private List<int> _itemIdList = new List<int>();

		public AutoBuildItemController()
		{
			LoadDataOnBackgroundWorker = true;
			// The handler must run after the base load completes, because it writes into rows of
			// DataList that exist only then.
			OnDataListLoadCompleted += AutoBuildItemController_OnDataListLoadCompleted;
		}

		private void AutoBuildItemController_OnDataListLoadCompleted(object sender, EventArgs e)
		{
			if (((object[])EntInfo.Parameters) != null)
			{
				if (((object[])EntInfo.Parameters)[0] != null)
				{
					if (((object[])EntInfo.Parameters)[0] is IList<IBuildOrBuySummary>)
					{
						DataList.ToList().ForEach(x => SetItem(x));
					}
				}
			}
			if (DataListLoaded != null)
			{
				DataListLoaded(sender, e);
			}
		}

		private void SetItem(UIAutoBuildItemSummary autoBuildItem)
		{
			// Matches the loaded row to the build-or-buy entry with the same ItemId, then converts
			// that entry's Quantity to a double for QuantityToBeBuilt.
			var foundItem = (((IList<IBuildOrBuySummary>)((object[])EntInfo.Parameters)[0]).Where(x => x.ItemId == autoBuildItem.BusinessObject.ItemId)).FirstOrDefault();
			autoBuildItem.BusinessObject.QuantityToBeBuilt = Convert.ToDouble(foundItem.Quantity);
			autoBuildItem.BusinessObject.LocationId = foundItem.LocationId;
		}

		private int? DefaultItemId
		{
			get
			{
				if (((object[])EntInfo.Parameters) != null) 
				{
					if (((object[])EntInfo.Parameters)[0] != null)
					{
						if (((object[])EntInfo.Parameters)[0] is int)
						{
							return ((int)((object[])EntInfo.Parameters)[0]);
						}
					}
				}
				return null;
			}
		}

		private IList<int> ItemIdList 
		{
			get
			{
				// The same list instance is cleared and refilled on every read, so any caller
				// holding an earlier reference sees its contents replaced.
				_itemIdList.Clear();

				if (((object[])EntInfo.Parameters) != null)
				{
					if (((object[])EntInfo.Parameters)[0] != null)
					{
						if (((object[])EntInfo.Parameters)[0] is IList<IBuildOrBuySummary>)
						{
							foreach (var item in (IList<IBuildOrBuySummary>)((object[])EntInfo.Parameters)[0])
							{
								_itemIdList.Add(item.ItemId);
							}
						}
					}
				}
				return _itemIdList;
			}
		}

		public AutoBuildItemContext Context
		{
			// When the base context is not already an AutoBuildItemContext, a new wrapper is built
			// on every access and nothing is cached.
			get { return ((base.Context as AutoBuildItemContext) ?? new AutoBuildItemContext(base.Context)); }
		}

		protected override IEnumerable<IAutoBuildItemSummary> GetDataObjectList()
		{
			// The parameter list takes priority over a single default id, and the full unfiltered
			// list is used only when neither is present.
			if (ItemIdList.Count > 0)
			{
				return Context.GetAutoBuildItemSummary(ItemIdList).OrderBy(a => a.ItemNumber);
			}
			if (DefaultItemId.HasValue)
			{
				List<int> ids = new List<int> { DefaultItemId.Value };
				IEnumerable<IAutoBuildItemSummary> result = Context.GetAutoBuildItemSummary(ids);
				// Only the first summary gets a quantity. For example, parameter 42 queries the id
				// list [42], and the returned summary gets QuantityToBeBuilt 1.
				if (result.Count() > 0) 
				{
					result.FirstOrDefault().QuantityToBeBuilt = 1;
				}
				return result;
			}
			return Context.GetAutoBuildItemSummary().OrderBy(a => a.ItemNumber);
		}

		public IList<IAutoBuildItemSummary> GetComponentListSummary(IEnumerable<UIAutoBuildItemSummary> autoBuildItemList)
		{
			IList<IAutoBuildItemSummary> AutoBuildSummaryList = new List<IAutoBuildItemSummary>();
			// Rows with a quantity of exactly zero are dropped; any other value, including a
			// negative one, is kept.
			var componentsToBuild =
				from item in autoBuildItemList
				where item.QuantityToBeBuilt != 0
				select item;

			foreach (var item in componentsToBuild)
			{
				AutoBuildSummaryList.Add(item.BusinessObject);
			}
			return AutoBuildSummaryList;
		}
	
		public void ClearBuiltCount() 
		{	
			foreach (var item in DataList)
			{
				// Resets every loaded row so that it no longer counts as freshly loaded and has
				// nothing to build.
				item.FirstLoaded = false;
				item.QuantityToBeBuilt = 0;
			}
		}
	}
}
