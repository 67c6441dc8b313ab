using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.UICritters;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.PresentationDomain.PresentationEntities.Lookups;
using VALNEVIK.Huxley.API.Services.PayrollAU;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	/// <summary>
	/// Lookup controller for payroll tax tables, built from the service's filtered and remapped
	/// tables rather than from the lookup cache.
	/// </summary>
	public class TaxTableLookupController : BaseLookupController<IPresentationLookupService, ITaxTableLookup, UITaxTableLookup, ITaxTable, ITaxTableService>
	{
    /// <summary>
    /// Overridden to build the lookups from the filtered and remapped tax tables.
    /// </summary>
    /// <returns></returns>
    protected override IEnumerable<ITaxTableLookup> GetDataObjectList()
    {
      // This bypasses the context's lookup cache, so each data reload queries the service again.
      var service = Context.CreateService<ITaxTableService>(false);

      // Only Description, Id and ChangeCtr are copied onto each lookup. The result is a lazy
      // projection, so every enumeration creates new lookup objects.
      return service.GetAllFilteredAndRemappedTaxTables().Select(x =>
        new TaxTableLookup()
        {
          Description = x.Description,
          Id = x.Id,
          ChangeCtr = x.ChangeCtr
        });
    }

    /// <summary>
    /// Performs easy add with the specified source text.
    /// </summary>
    /// <param name="sourceText">The source text.</param>
    /// <returns></returns>
    /// <exception cref="System.NotImplementedException">Tax tables are unable to be created using easy add.</exception>
    public UITaxTable PerformEasyAdd(string sourceText)
    {
      // Always throws: tax tables cannot be created through quick add.
      throw new NotImplementedException("You cannot easy add tax tables.");
    }

    public override ITaxTableLookup GetLookupById(int id, params object[] otherInfo)
    {
        return this.ObjectService.GetTaxTableLookupById(id);
    }

    public static ITaxTableLookup GetLookupById(IPresentationLookupService service, int id)
    {
        return service.GetTaxTableLookupById(id);
    }
	}
}
