using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{

  public class CustomListFilter
  {
    /// <summary>
    /// Kept internal so code in the same assembly can read the fields directly.
    /// </summary>
    internal CustomListType _listType;
    internal CustomListIndexType _index;

    public CustomListFilter(CustomListType listType, CustomListIndexType index)
    {
      _listType = listType;
      _index = index;
    }

    public CustomListType CustomListType
    {
      get { return _listType; }
    }

    public CustomListIndexType Index
    {
      get { return _index; }
    }
  }

  /// <summary>
  /// Presentation controller for the CustomListValue.
  /// </summary>
  public class CustomListValueLookupController
    : BaseLookupController<IPresentationLookupService,
                          ICustomListValueLookup,
                          UICustomListValueLookup,
                          ICustomListValue,
                          ICustomListValueService>
  {
    #region variables

    private int _lastSearchedCustomListId;
    private CustomListType _customListType;

    #endregion

    #region properties

    public CustomListFilter SearchFilter { get; set; }
    
    #endregion
    
    #region public methods
    
    protected override void OnCacheRefreshEvent(object sender, CacheRefreshEventArgs e)
    {
      // Only custom list changes mark the data dirty; other cache refreshes are ignored.
      if(e.ChangeSet.Contains(SetType.CustomList))
      {
        _isDataListDirty = true;
      }
    }

    /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects.</returns>
    protected override IEnumerable<ICustomListValueLookup> GetDataObjectList()
    {
      IEnumerable<ICustomListValueLookup> dataList;

      // With no filter, an empty list is returned and the parent id keeps its last value.
      if (SearchFilter == null)
      {
        dataList = new List<ICustomListValueLookup>();
      }
      else
      {
        // Cached values are narrowed by list type and index; otherwise the service query does
        // that.
        if (Context.TryGetLookupDataWithRefresh(out dataList))
        {
          dataList =
            dataList.Where(
              x => x.ListType == (int) SearchFilter.CustomListType && x.ListIndex == (int) SearchFilter.Index);
        }
        else
        {
          dataList = ObjectService.GetCustomListValueLookupsByTypeIndex(SearchFilter.CustomListType,
            (int) SearchFilter.Index);
        }

        // With no values, the parent list id must come from the list itself so an easy add still
        // has a parent.
        if (!dataList.Any())
        {
          IEnumerable<ICustomListLookup> listData;
          if (Context.TryGetLookupDataWithRefresh(out listData))
          {
            var list = listData.FirstOrDefault(
              x => x.ListType == (int) SearchFilter.CustomListType && x.ListIndex == (int) SearchFilter.Index);
            // If the cache has no matching list, the previous parent id is kept.
            if (list != null)
            {
              _lastSearchedCustomListId = list.Id;
            }
          }
          else
          {
            _lastSearchedCustomListId = ObjectService.GetCustomListId(SearchFilter.CustomListType,
              (int) SearchFilter.Index);
          }
        }
        else
        {
          //when getting values from the service, there should theoritcally be the parent id available
          //otherwise something went wrong. Fetching the first value, and checking whether there are others is enough. 
          //cache lookups also  
          var item = dataList.FirstOrDefault();
          // Every value is taken to share one parent, so the first value's CustomListID is used.
          _lastSearchedCustomListId = item.CustomListID;
        }
      }

      return dataList;
    }

    public CustomListType CustomListType
    {
      get
      {
        return _customListType;
      }
      set
      {
        _customListType = value;
        // The filter keeps its index and takes the new type; with no filter, only the field
        // changes.
        if (SearchFilter != null)
        {
          SearchFilter = new CustomListFilter(_customListType, SearchFilter.Index);
        }
        
        _isDataListDirty = true;
        ResetData();
      }
    }

    /// <summary>
    /// Performs the easy add.
    /// </summary>
    /// <param name="sourceText">The source text.</param>
    /// <returns></returns>
    public UICustomListValue PerformEasyAdd(string sourceText)
    {
      IEasyAddCustomListValueService service = Context.CreateService<IEasyAddCustomListValueService>();
      string name = sourceText;

      try
      {
        // The new value is attached to the list id found by the last data load, so the data must
        // be loaded before this call.
        ICustomListValue newObject = service.GetNewItem(CustomListParentId, name);
        newObject = service.Insert(newObject);

        return new UICustomListValue(newObject);
      }
      catch (HuxleyValidationException ex)
      {
        HandleValidationException(ex);
      }

      return null;
    }
    #endregion

    #region Get By ID Methods
    /// <summary>
    /// Override to Get a lookup object of the type T using the specified id. Not to be called if using cache.
    /// </summary>
    /// <param name="id">the lookup's ID.</param>
    /// <param name="otherInfo">Extra information necessary to get the specific type.</param>
    /// <returns>The Lookup object</returns>
    public override ICustomListValueLookup GetLookupById(int id, params object[] otherInfo)
    {
      return GetLookupById(ObjectService, id);
    }

    /// <summary>
    /// Gets the lookup by ID.
    /// </summary>
    /// <param name="service">The lookup service implementation</param>
    /// <param name="id">The lookup's ID.</param>
    /// <returns>The Lookup object.</returns>
    public static ICustomListValueLookup GetLookupById(IPresentationLookupService service, int id)
    {
      return service.GetCustomListValueLookupById(id);
    }
    #endregion

    public int CustomListParentId
    {
      get { return _lastSearchedCustomListId; }
    }
  }
}
