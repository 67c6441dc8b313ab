/*
 * Supplies referral source lookups sorted by description, preferring the context's lookup cache
 * over a service call. It can create a new referral source from typed text through the easy-add
 * service. It can also build a single lookup model from an id by creating a short-lived controller
 * initialized with a given context. Validation failures during creation go to the base handler and
 * the caller gets null.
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
using VALNEVIK.Huxley.UI.Model.Facades.Company;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class ReferralSourceLookupController : BaseLookupController<IPresentationLookupService, IReferralSourceLookup, UIReferralSourceLookup, IReferralSource, Huxley.API.Services.Entities.IReferralSourceService>
	{
		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IReferralSourceLookup> GetDataObjectList()
		{
      IEnumerable<IReferralSourceLookup> cachedData;
      if (!Context.TryGetLookupData<IReferralSourceLookup>(out cachedData))
      {
        cachedData = this.ObjectService.GetAllReferralSourceLookups();
      }
      // Null, empty and single-item lists are returned unsorted; anything longer is ordered by
      // Description.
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
    public UIReferralSource PerformEasyAdd(string sourceText)
    {
      var service = Context.CreateService<IEasyAddReferralSourceService>(false);

      var description = sourceText;
      // Text longer than 20 characters is cut to its first 20, so a 26-character entry keeps only
      // its first 20 characters; shorter text is used whole.
      if (sourceText.Length > 20)
      {
        description = sourceText.Substring(0, 20);
      }

      try
      {
        var newModel = service.GetNewItem(description);
        // GetNewItem builds the entity from the description and Insert stores it. The object
        // returned by Insert, not newModel, is wrapped for the UI.
        var insertedObject = service.Insert(newModel);

        return new UIReferralSource(insertedObject);
      }
      catch (HuxleyValidationException ex)
      {
        // Only HuxleyValidationException is caught. After it is handled the method falls through
        // to return null, while any other exception reaches the caller.
        this.HandleValidationException(ex);
      }

      return null;
    }

	    public override IReferralSourceLookup GetLookupById(int id, params object[] otherInfo)
	    {
	        return GetLookupById(this.ObjectService, id);
	    }

	    public static IReferralSourceLookup GetLookupById(IPresentationLookupService service, int id)
	    {
	        return service.GetReferralSourceLookupById(id);
	    }

    /// <summary>
    /// Builds a model from a given ID
    /// </summary>
    /// <param name="companyFile">Company file to get the lookup from</param>
    /// <param name="context">Current context. It's transit that UI should always have one ready</param>
    /// <param name="id">Lookup ID to build the model from</param>
    /// <returns></returns>
    public static UIReferralSourceLookup BuildLookup(IUICompanyFile companyFile, IUIContext context, int? id)
    {
      // Returns null without creating a controller when id has no value or companyFile is null;
      // companyFile is not used beyond this check.
      if (id.HasValue && companyFile != null)
      {
        // The controller is disposed when the using block ends, so the UI model is constructed
        // inside the block.
        using (ReferralSourceLookupController controller = new ReferralSourceLookupController())
        {
          // The controller is initialized with the caller's context before its lookup methods are
          // used.
          controller.InitializeController(context); 
          var value = controller.GetLookupById(id.Value);
          // An id with no matching lookup also gives null, so callers cannot tell "no id" from
          // "not found" by the result.
          if (value != null)
          {
            return controller.ConstructUIModel<IReferralSourceLookup, UIReferralSourceLookup>(value);
          }
        }
      }

      return null;
    }
	}
}
