using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.ControlServices;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.ControlServices;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  /// <summary>
  /// Used to restrict the item lookups returned.
  /// </summary>
  public class ItemLookupFilter
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ItemLookupFilter()
    {
      // Unknown matches no case in the item filter switch, so by default no type filtering is
      // done.
      ItemType = ItemType.Unknown;
      IsActiveOnly = false;
    }

    /// <summary>
    /// Gets or sets the type of the item.
    /// </summary>
    /// <value>
    /// The type of the item.
    /// </value>
    public ItemType ItemType { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is active only.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is active only; otherwise, <c>false</c>.
    /// </value>
    public bool IsActiveOnly { get; set; }

    /// <summary>
    /// Zero means no item is excluded.
    /// </summary>
    public int ItemToExcludeFromList { get; set; }
  }

  /// <summary>
  /// Item presentation controller.
  /// </summary>
  public class ItemLookupController : BaseLookupController<IPresentationLookupService,
                                                 IItemLookup,
                                                 UIItemLookup,
                                                 IItem,
                                                 IItemService>
  {
    #region variables

    private ItemLookupFilter _filterType = new ItemLookupFilter();
    private ItemType _itemtype;
    private bool _showActiveItems;

    #endregion

    #region protected methods

    /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects</returns>
    protected override IEnumerable<IItemLookup> GetDataObjectList()
    {
      IEnumerable<IItemLookup> dataList;
      // If the cache misses, it is refreshed once and read again; the service is the last
      // fallback.
      if (!Context.TryGetLookupData(out dataList))
      {
        Context.RefreshLookupDataCache<IItemLookup>();
        if (!Context.TryGetLookupData(out dataList))
        {
          dataList = ObjectService.GetAllItemLookups();
        }
      }

      // The filters stack in order: type, then active-only, then exclusion.
      var filterType = _filterType ?? new ItemLookupFilter();
      switch (filterType.ItemType)
      {
        case ItemType.Inventoried:
          dataList = dataList.Where(r => r.IsInventoried).ToList();
          break;
        case ItemType.Purchased:
          dataList = dataList.Where(r => r.IsPurchased).ToList();
          break;
        case ItemType.Sold:
          dataList = dataList.Where(r => r.IsSold).ToList();
          break;
        case ItemType.AllItems:
          // AllItems keeps only items that are both inventoried and purchased.
          dataList = dataList.Where(r => r.IsInventoried && r.IsPurchased);
          break;
      }

      if (filterType.IsActiveOnly)
      {
        dataList = dataList.Where(l => !l.IsInactive).ToList();
      }

      if (filterType.ItemToExcludeFromList != 0)
      {
        // when we try to cancel the edit/add new, it tries to select the previously selected and refreshes the list
        dataList = dataList.Where(l => l.Id != filterType.ItemToExcludeFromList).ToList();
      }

      // The sort key follows the user preference: item name when searching by name, otherwise item
      // number.
      return Context.UserPreferences.SearchItemsByName ? dataList.OrderBy(a => a.ItemName) : 
        dataList.OrderBy(a => a.ItemNumber);
    }
    #endregion

    #region public methods
    
    /// <summary>
    /// Gets or sets a value indicating whether this instance [search items by name].
    /// </summary>
    /// <value><c>true</c> if [search items by name]; otherwise, <c>false</c>.</value>
    public bool SearchItemsByName
    {
      get { return UserPreferences != null && UserPreferences.SearchItemsByName; }
      // No setter, as it is stored in the database servers.
    }

    /// <summary>
    /// Gets or sets the type of the item.
    /// </summary>
    /// <value>
    /// The type of the item.
    /// </value>
    public ItemType ItemType
    {
      get { return _itemtype; }
      set
      {
        _itemtype = value;
        // The filter field can be null after SetFilterType(null), so it is recreated before it is
        // written.
        if (_filterType == null)
        {
          _filterType = new ItemLookupFilter();
        }
        if (_filterType != null) _filterType.ItemType = value;
        // Each setter clears the loaded data so the next read applies the new filter.
        ResetData();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [show active items].
    /// </summary>
    /// <value>
    /// <c>true</c> if [show active items]; otherwise, <c>false</c>.
    /// </value>
    public bool ShowActiveItems
    {
      get { return _showActiveItems; }
      set
      {
        _showActiveItems = value;
        if (_filterType == null)
        {
          _filterType = new ItemLookupFilter();
        }
        _filterType.IsActiveOnly = value;
        ResetData();
      }
    }

    /// <summary>
    /// Sets the type of the filter.
    /// </summary>
    /// <param name="filterType">Type of the filter.</param>
    public void SetFilterType(ItemLookupFilter filterType)
    {
      // Only a different instance resets the data; changing fields on the same filter object does
      // not reload.
      if (!ReferenceEquals(_filterType, filterType))
      {
        _filterType = filterType;
        ResetData();
      }
    }

    /// <summary>
    /// Gets the active list.
    /// </summary>
    /// <returns>An IList of UIItemLookups.</returns>
    public IList GetActiveList()
    {
      // Returns null when no data is loaded.
      return this.DataList?.Where(x => !x.IsInactive).ToList();
    }
    #endregion

    #region Get By ID Methods
    /// <summary>
    /// Override to Get a lookup object of the type T using the specified id. Not to be called if using cache.
    /// </summary>
    /// <param name="id">the lookup's ID.</param>
    /// <param name="otherInfo">Extra information necessary to get the specific type.</param>
    /// <returns>The Lookup object</returns>
    public override IItemLookup GetLookupById(int id, params object[] otherInfo)
    {
      return GetLookupById(ObjectService, id);
    }

    /// <summary>
    /// Gets the lookup by ID.
    /// </summary>
    /// <param name="service">The lookup service implementation</param>
    /// <param name="id">The lookup's ID.</param>
    /// <returns>The Lookup object.</returns>
    public static IItemLookup GetLookupById(IPresentationLookupService service, int id)
    {
      return service.GetItemLookupById(id);
    }
    #endregion
  }
}
