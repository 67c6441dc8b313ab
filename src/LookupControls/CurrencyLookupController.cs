using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;


namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  public class CurrencyLookupController : BaseLookupController<IPresentationLookupService, 
                                                ICurrencyLookup,
                                                UICurrencyLookup,
                                                ICurrency,
                                                ICurrencyService>
  {
    #region protected methods
    /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects</returns>
    protected override IEnumerable<ICurrencyLookup> GetDataObjectList()
    {
      IEnumerable<ICurrencyLookup> dataList;
      if (!Context.TryGetLookupData(out dataList))
      {
        // Only entries of type ICurrencyLookup are kept from the mixed service result.
        dataList = ObjectService.GetAllLookups(VALNEVIK.Huxley.API.Enums.SetType.Currency).OfType<ICurrencyLookup>();        
      }
      string localCurrencyCode = Context.CompanySettings.LocalCurrencyFormat.CurrencyCode;
      
      var returnList = new List<ICurrencyLookup>();
      
      // A list already in IList form is reused instead of copied.
      var list = (dataList as IList<ICurrencyLookup>) ?? dataList.ToList();
      // uses cached items with "no currency" implemented manually

      var noCurrencyCurrency = list.FirstOrDefault(f => f.Id == 0);
      // The entry with Id 0 is always placed first when present, ahead of the sorted currencies.
      if (noCurrencyCurrency != null)
      {
        returnList.Add(noCurrencyCurrency);
      }
      // The local currency and hidden entries are left out. Example: with local code AUD, AUD is
      // dropped and USD and EUR stay, giving EUR then USD after the code sort.
      var isVisibleList = list.Where(f => f.IsVisible && f.Code != localCurrencyCode);
      returnList.AddRange(isVisibleList.OrderBy(a => a.Code));

      return returnList;

    }
    #endregion
    #region Get By ID Methods
    /// <summary>
    /// Override to Get a lookup object of the type T using the specified id. Not to be called if using cache.
    /// </summary>
    /// <param name="id">the lookup's ID.</param>
    /// <param name="otherInfo">Extra information necessary to get the specific type.</param>
    /// <returns>The Lookup object</returns>
    public override ICurrencyLookup GetLookupById(int id, params object[] otherInfo)
    {
      return GetLookupById(ObjectService, id);
    }

    /// <summary>
    /// Gets currency lookup by ID.
    /// </summary>
    /// <param name="service">The lookup service implementation.</param>
    /// <param name="id">The lookup's ID.</param>
    /// <returns>The Lookup object</returns>
    public static ICurrencyLookup GetLookupById(IPresentationLookupService service, int id)
    {
      return service.GetCurrencyLookupById(id);
    }
    #endregion
  }
}
