/*
 * Supplies user lookups sorted by user name, from the context's lookup cache or, failing that, the
 * lookup service. It also offers a list of those users without the (SYSTEM) entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Users;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class UserLookupController : BaseControllerBusinessObject<IPresentationLookupService, IUserLookup, UIUserLookup>
	{
		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IUserLookup> GetDataObjectList()
		{
      IEnumerable<IUserLookup> cachedData = null;
      if (!Context.TryGetLookupData<IUserLookup>(out cachedData))
      {
        // No good! Get the cache from db.
        cachedData = this.ObjectService.GetAllUserLookups();
      }

      if (cachedData != null && cachedData.Count() > 1)
      {
        return cachedData.OrderBy(a => a.UserName);
      }

      return cachedData;
		}

    public IList GetActiveList()
    {
      // Returns null rather than an empty list when no data has been loaded.
      if (DataList == null)
        return null;

      // Filters the controller's loaded DataList without fetching again; ToList makes a separate
      // list, returned through the non-generic IList type.
      return DataList.Where(x => x.UserName != "(SYSTEM)").ToList();
    }
	}
}
