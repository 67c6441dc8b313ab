/*
 * Supplies tax code lookups, filtered by a sales or purchases search type and sorted to match how
 * the combo box shows them. The list comes from the context's lookup cache, or failing that from
 * the service's general lookup list narrowed to tax code lookups. Both settings call ResetData
 * whenever they are assigned, so a changed filter or order is not left applied to data loaded
 * under the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class TaxCodeLookupController : BaseLookupController<IPresentationLookupService, ITaxCodeLookup, UITaxCodeLookup, ITaxCode, Huxley.API.Services.Entities.ITaxCodeService>
	{
    private EntityComboBoxValueDisplayStyle _valueDisplayStyle;
    public EntityComboBoxValueDisplayStyle ValueDisplayStyle
    {
      get { return _valueDisplayStyle; }
      set
      {
        _valueDisplayStyle = value;
        // Assigning any value, even the current one, triggers ResetData.
        ResetData();
      }
    }

    private TaxCodeSearchType _taxCodeLookupSearchType;
    public TaxCodeSearchType TaxCodeLookupSearchType
    {
      get { return _taxCodeLookupSearchType; }
      set
      {
        _taxCodeLookupSearchType = value;
        ResetData();
      }
    }

		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ITaxCodeLookup> GetDataObjectList()
		{
      IEnumerable<ITaxCodeLookup> cachedData;
      // On a cache miss, the general lookup set is fetched and OfType keeps only the items that
      // are ITaxCodeLookup.
      if (!Context.TryGetLookupData<ITaxCodeLookup>(out cachedData))
      {
        // No good! Get the cache from db.
        cachedData = ObjectService.GetAllLookups(SetType.TaxCode).OfType<ITaxCodeLookup>();
      }


      // Only apply the filter when data comes from cache or DB
      if (TaxCodeLookupSearchType == TaxCodeSearchType.Sales)
      {
        // The Sales search type drops codes LCT and LCG, and the Purchases type drops IMP and INP;
        // any other search type keeps every code.
        cachedData = cachedData.Where(tc => tc.Code != "LCT" && tc.Code != "LCG");

      }
      else if (TaxCodeLookupSearchType == TaxCodeSearchType.Purchases)
      {
        cachedData = cachedData.Where(tc => tc.Code != "IMP" && tc.Code != "INP");
      }

      // Count() runs the filter to decide whether sorting is needed; with fewer than two items the
      // filtered sequence is returned unsorted.
      if (cachedData != null && cachedData.Count() > 1)
      {
        switch (_valueDisplayStyle)
        {
          case EntityComboBoxValueDisplayStyle.Code:
            return cachedData.OrderBy(a => a.Code);
          case EntityComboBoxValueDisplayStyle.Description:
            return cachedData.OrderBy(a => a.Description);
          default:
            // Any style other than Code or Description lands here: sorted by Code, with ties
            // broken by Description.
            return cachedData.OrderBy(a => a.Code).ThenBy(a => a.Description); // All
        }
      }

      return cachedData;
		}

    public override ITaxCodeLookup GetLookupById(int id, params object[] otherInfo)
    {
        return GetLookupById(this.ObjectService, id);
    }

    public static ITaxCodeLookup GetLookupById(IPresentationLookupService service, int id)
    {
        return service.GetTaxCodeLookupById(id);
    }
	}
}
