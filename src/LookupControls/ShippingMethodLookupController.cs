/*
 * Supplies shipping method lookups sorted by description, from the context's lookup cache when it
 * holds them and otherwise from the lookup service. It can also create a new shipping method from
 * typed text through the easy-add service, returning null after a validation failure has been
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class ShippingMethodLookupController : BaseLookupController<IPresentationLookupService, IShippingMethodLookup, UIShippingMethodLookup, IShippingMethod, Huxley.API.Services.Entities.IShippingMethodService>
	{
		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IShippingMethodLookup> GetDataObjectList()
		{
      IEnumerable<IShippingMethodLookup> cachedData;
      if (!Context.TryGetLookupData<IShippingMethodLookup>(out cachedData))
      {
        cachedData = this.ObjectService.GetAllShippingMethodLookups();
      }
      // Lists with fewer than two items, or null, skip sorting and are returned as they came.
      if (cachedData != null && cachedData.Count() > 1)
      {
        return cachedData.OrderBy(a => a.Description);
      }
      return cachedData;
		}

    /// <summary>
    /// Performs the easy add.
    /// </summary>
    /// <param name="sourceText">The source text.</param>
    /// <returns></returns>
    public UIShippingMethod PerformEasyAdd(string sourceText)
    {
      var service = Context.CreateService<IEasyAddShippingMethodService>(false);

      var description = sourceText;
      // Only the first 20 characters of longer text are kept as the new description.
      if (sourceText.Length > 20)
      {
        description = sourceText.Substring(0, 20);
      }

      try
      {
        var newModel = service.GetNewItem(description);
        // The inserted object returned by the service, not the pre-insert newModel, is what
        // becomes the UI model.
        var insertedObject = service.Insert(newModel);

        return new UIShippingMethod(insertedObject);
      }
      catch (HuxleyValidationException ex)
      {
        // After the base handler deals with the validation error, execution continues to the null
        // return; other exception types propagate.
        this.HandleValidationException(ex);
      }

      return null;
    }

	    public override IShippingMethodLookup GetLookupById(int id, params object[] otherInfo)
	    {
	        return GetLookupById(this.ObjectService, id);
	    }

	    /// <summary>
	    /// Static form lets code with any lookup service fetch by id; the instance override
	    /// supplies ObjectService.
	    /// </summary>
	    public static IShippingMethodLookup GetLookupById(IPresentationLookupService service, int id)
	    {
	        return service.GetShippingMethodLookupById(id);
	    }

	}
}
