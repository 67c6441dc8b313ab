using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{

  /// <summary>
  /// Presentation controller for the EmploymentClassification.
  /// </summary>
  public class EmploymentClassificationLookupController : BaseLookupController<IPresentationLookupService, IEmploymentClassificationLookup, UIEmploymentClassificationLookup, IEmploymentClassification, IEmploymentClassificationService>
  {

    #region protected methods
    
    /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects</returns>
    protected override IEnumerable<IEmploymentClassificationLookup> GetDataObjectList()
    {
      IEnumerable<IEmploymentClassificationLookup> dataList;
      // The cache is tried first, with a refresh; the service is called only when that fails.
      if (!Context.TryGetLookupDataWithRefresh(out dataList))
      {
        dataList = ObjectService.GetAllEmploymentClassificationLookups();
      }

      // A null list from the service is returned as null rather than as an empty list.
      if (dataList != null)
      {
        return dataList.OrderBy(a => a.Description);                
      }

      return null;
    }

    #endregion
    #region public methods
  
    /// <summary>
    /// Performs the easy add.
    /// </summary>
    /// <param name="sourceText">The source text.</param>
    /// <returns></returns>
    public UIEmploymentClassification PerformEasyAdd(string sourceText)
    {
      // As with the other easy adds, a validation failure yields null after it is handled.
      IEasyAddEmploymentClassificationService service = Context.CreateService<IEasyAddEmploymentClassificationService>();
      string name = sourceText;
      try
      {
        IEmploymentClassification newObject = service.GetNewItem(name);
        newObject = service.Insert(newObject);
        
        return new UIEmploymentClassification(newObject);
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
    public override IEmploymentClassificationLookup GetLookupById(int id, params object[] otherInfo)
    {
      return GetLookupById(ObjectService, id);
    }

    /// <summary>
    /// Gets the lookup by ID.
    /// </summary>
    /// <param name="service">The lookup service implementation</param>
    /// <param name="id">The lookup's ID.</param>
    /// <returns>The Lookup object.</returns>
    public static IEmploymentClassificationLookup GetLookupById(IPresentationLookupService service, int id)
    {
      return service.GetEmploymentClassificationLookupById(id);
    }
    #endregion
  }
}
