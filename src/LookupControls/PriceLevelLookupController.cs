using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.PriceLevels;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	/// <summary>
	/// Lookup controller for price levels, which always lists a synthetic base level ahead of the
	/// stored ones.
	/// </summary>
	public class PriceLevelLookupController : BaseLookupController<IPresentationLookupService, IPriceLevelLookup, UIPriceLevelLookup, IPriceLevel, Huxley.API.Services.Entities.IPriceLevelService>
	{
		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IPriceLevelLookup> GetDataObjectList()
		{
      IEnumerable<IPriceLevelLookup> cachedData;
      if (!Context.TryGetLookupData<IPriceLevelLookup>(out cachedData))
      {
        cachedData = this.ObjectService.GetAllPriceLevelLookups();
      }

      // Fake a Price Level with ID = 0. This is also the default price level for item price levels.
      var lookups = new List<IPriceLevelLookup>();
      // The new lookup stands for the base price level, ID 0, which item price levels use by
      // default; it is never read from the cache or the database.
      var priceLevel0Hack = this.ObjectService.GetNewPriceLevelLookup();
      priceLevel0Hack.Name = Languages.CardDetail_SellingPrice_ItemPriceLevel_Base; 
      
      lookups.Add(priceLevel0Hack);
      // This loop assumes cachedData is not null, unlike the other controllers, which check for
      // null.
      foreach (var t in cachedData)
      {
        lookups.Add(t);
      }

      // Ordering by Index keeps the base level at the top only as long as its Index sorts lowest.
      if (lookups.Count() > 1)
      {
        // Base price should be at the top.
        return lookups.OrderBy(a => a.Index);
      }
      return lookups;
		}

    public override IPriceLevelLookup GetLookupById(int id, params object[] otherInfo)
    {
      throw new NotImplementedException();
    }
	}
}
