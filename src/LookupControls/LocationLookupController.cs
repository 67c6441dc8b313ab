/*
 * Supplies the location list for a lookup control in one of two forms. With no item id set, it
 * returns plain location lookups chosen by list type. With an item id set, it returns one row per
 * location carrying that item's on-hand quantity. Visible-only and sell-only filters and an
 * Identifier sort are applied afterwards. Setters for the item id, list type and display style
 * call ResetData so the list is rebuilt. GetMaxLength reads the string length rule for the
 * displayed property and caches it until the display style changes. PerformEasyAdd inserts a new
 * location from typed text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API;

using Languages = VALNEVIK.Huxley.UI.Resources.Languages;
using UIEnums = VALNEVIK.Huxley.UI.API.Enums;
using ServiceCreator = VALNEVIK.Huxley.UI.API.Base.IServiceCreator;

using UIModel = VALNEVIK.Huxley.UI.Model.Facades.Locations;

using BSEntity = VALNEVIK.Huxley.API.Entities;
using BSService = VALNEVIK.Huxley.API.Services.Entities;
using BSBORule = VALNEVIK.Huxley.API.Core.Validation;

using VALNEVIK.Huxley.ApplicationServices.EasyAdd;

using Result = VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  using Model = VALNEVIK.Huxley.Presentation.API.PresentationEntities;
  using API = VALNEVIK.Huxley.Presentation.API;
  public class LocationLookupController
    : BaseLookupController<API.IPresentationLookupService, Model.ILocationLookup, UIModel.UILocationLookup, BSEntity.ILocation, BSService.ILocationService>
  {
    public EventHandler OnLocationLookUpListChange;
    private IEnumerable<Model.IItemLocationInventoryLookup> _itemLocationInventory;
    private IEnumerable<Model.ILocationDetailLookup> _locations;
    private IEnumerable<Model.ILookupKey> _itemKeys;
    /// <summary>
    /// Zero means no item is selected, and the list then comes from the list-type switch instead of
    /// the inventory join.
    /// </summary>
    private int _itemIdForLocation;
    private UIEnums.LocationListType _locListType;
    private UIEnums.EntityComboBoxValueDisplayStyle _valueDisplayStyle;
    /// <summary>
    /// short.MaxValue marks the length as not yet found. GetMaxLength replaces it once a rule
    /// yields a value.
    /// </summary>
    private short _maxLength = Int16.MaxValue;

    protected override IEnumerable<Model.ILocationLookup> GetDataObjectList()
    {
      IEnumerable<Model.ILocationLookup> returnComboItems = null;
            // If we need the Location for a item, we need LocationDetails not LocationHeaders. 
      if (_itemIdForLocation != 0)
      {
        // The inventory, location detail and item key lists are loaded once into fields and reused
        // for later item ids, and nothing in this file sets them back to null. A null service
        // result becomes an empty list so the join below can run.
        if (_itemLocationInventory == null)
          _itemLocationInventory = ObjectService.GetItemInventoryPerLocation() ?? Enumerable.Empty<Model.IItemLocationInventoryLookup>();
        if (_locations == null)
          _locations = ObjectService.GetAllLocationDetailLookups() ?? Enumerable.Empty<Model.ILocationDetailLookup>();
        if (_itemKeys == null)
          _itemKeys = ObjectService.GetAllItemLookupKeys() ?? Enumerable.Empty<Model.ILookupKey>();

        // Pairs the chosen item with every location detail, then left-joins inventory on location
        // id and item id, so each location appears even with no stock. For example, item 7 with
        // locations A and B, and inventory only for A with OnHand 5, gives A with 5 and B with 0.
        // Duplicate inventory rows for one pair give duplicate locations.
        returnComboItems = _itemKeys.Where(itemKey => itemKey.Id == _itemIdForLocation)
          .SelectMany(itemKey => _locations, (itemKey, loc) => new { itemKey, loc })
          .GroupJoin(_itemLocationInventory, a => new { LocationId = a.loc.Id, ItemId = a.itemKey.Id }, inventory => new { inventory.LocationId, inventory.ItemId }, (a, itemInventoryResult) => new { a, itemInventoryResult })
          .SelectMany(a => a.itemInventoryResult.DefaultIfEmpty(), (a, itemInventoryInfo) => new Result.LocationLookup
          {
            Id = a.a.loc.Id,
            ItemId = a.a.itemKey.Id,
            Identifier = a.a.loc.Identifier,
            Name = a.a.loc.Name,
            IsVisible = a.a.loc.IsVisible,
            CanSell = a.a.loc.CanSell,
            IsPrimary = a.a.loc.IsPrimary,
            OnHand = itemInventoryInfo == null ? 0 : itemInventoryInfo.OnHand,
            ChangeCtr = a.a.loc.ChangeCtr
          }).ToList();
      }
      else
      {
        // List types other than the two handled here leave the list null.
        switch (_locListType)
        {
          
          case UIEnums.LocationListType.All:
            returnComboItems = ObjectService.GetAllLocationLookups();
            break;
          case UIEnums.LocationListType.ShippingAndSellingOnly:
            returnComboItems = ObjectService.GetShipAndSellLocationLookups();
            break;
        }
      }
      
      // These flags have no setter logic, so changing them takes effect only when the list is next
      // rebuilt.
      if(isActive)
      {
        returnComboItems = returnComboItems.Where(x => x.IsVisible).ToList();
      }
      
      if(isOnlyShipAndSell)
      {
        returnComboItems = returnComboItems.Where(x => x.CanSell).ToList();
      }
      
      // The sort is always by Identifier, whatever the display style. Lists of zero or one item
      // are returned as they are.
      if (returnComboItems != null && returnComboItems.Count() > 1)
      {
        return returnComboItems.OrderBy(a => a.Identifier);
      }
      return returnComboItems;
    }

    public int ItemIdForLocation
    {
      get { return _itemIdForLocation; }
      set
      {
        // Setting the same item id again does not rebuild the list.
        if (_itemIdForLocation != value)
        {
          _itemIdForLocation = value;
          ResetData();
        }
      }
    }

    public UIEnums.LocationListType LocationListType
    {
      get { return _locListType; }
      set
      {
        _locListType = value;
        ResetData();
      }
    }

    public UIEnums.EntityComboBoxValueDisplayStyle ValueDisplayStyle
    {
      get { return _valueDisplayStyle; }
      set
      {
        _valueDisplayStyle = value;
        ResetData();
        // The length rule depends on which property is displayed, so the cached length is cleared
        // for GetMaxLength to look up again.
        _maxLength = short.MaxValue;
      }
    }

    public bool isActive { get; set; }
    
    public bool isOnlyShipAndSell { get; set; }

    public IList GetActiveList()
    {
      // Active here means IsVisible. Returns null when no data list is loaded.
      return DataList?.Where(x => x.IsVisible).ToList();
    }

    public UIModel.UILocation PerformEasyAdd(string sourceText)
    {
      IEasyAddLocationService easyAddLocationService = Context.CreateService<IEasyAddLocationService>(false);
      string text = sourceText;
      string name = Languages.LocationDetail_DefaultLocationName;
      try
      {
        BSEntity.ILocation newLocation = easyAddLocationService.GetNewItem(text, name);
        newLocation = easyAddLocationService.Insert(newLocation);
        return new UIModel.UILocation(newLocation);
      }
      catch (Huxley.API.HuxleyValidationException ex)
      {
        // Validation failures from GetNewItem or Insert go to the base handler and the method
        // returns null. Other exceptions propagate.
        HandleValidationException(ex);
      }
      return null;
    }

    public short GetMaxLength()
    {
      if (_maxLength == short.MaxValue)
      {
        // Rules cached in the context are used first. If there are none, a fresh UILocation is
        // built on a new business object and given the context and the service as validator, so it
        // can report its own rules.
        var listRules = Context.GetObjectRules(typeof(UIModel.UILocation));
        if (listRules == null || listRules.Count() == 0)
        {
          var service = Context.CreateService<BSService.ILocationService>(false);
          var businessObject = service.GetNewItem();
          var uiObject = this.ConstructUIModel<BSEntity.ILocation, UIModel.UILocation>(businessObject);
          uiObject.SetContext(Context);
          uiObject.SetValidator(service);
          listRules = uiObject.GetObjectRules();
        }

        var propertyName = "Identifier";
        // NameOnly displays the name, so the name's limit applies. Every other style displays the
        // identifier.
        if (ValueDisplayStyle == UIEnums.EntityComboBoxValueDisplayStyle.NameOnly)
          propertyName = "Name";

        var stringRule = listRules.Where(x => x.ObjectType == typeof(UIModel.UILocation) && x.PropertyName == propertyName &&
          x.RuleTag == "CommonBusinessRules.StringMaxLength").FirstOrDefault();
        // Only the first rule parameter is read, parsed as a short, so a value of "50" sets the
        // limit to 50. A missing rule or an unparsable value leaves the sentinel in place. The
        // lookup then runs again on the next call, and short.MaxValue is returned meanwhile.
        if (stringRule != null && stringRule.Parameters != null && stringRule.Parameters.Count() > 0)
        {
          var value = stringRule.Parameters.ElementAt(0).Value;
          var tempMaxLength = Int16.MaxValue;
          if (Int16.TryParse(value, out tempMaxLength))
          {
            _maxLength = tempMaxLength;
          }
        }
      }

      return _maxLength;
    }

    public override Model.ILocationLookup GetLookupById(int id, params object[] otherInfo)
    {
      // The extra arguments are ignored, and the service is asked for the location by id.
      return GetLookupById(ObjectService, id);
    }

    public static Model.ILocationLookup GetLookupById(API.IPresentationLookupService service, int id)
    {
      return service.GetLocationLookupById(id);
    }
  }
}
