using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU.Core;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.Controllers.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{

    /// <summary>
    /// Presentation controller for the SuperannuationFund.
    /// </summary>
    public class SuperannuationFundLookupController : BaseLookupController<IPresentationLookupService, ISuperannuationFundLookup, UISuperannuationFundLookup, ISuperannuationFund, ISuperannuationFundService>
    {
        #region protected methods

        /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects</returns>
    protected override IEnumerable<ISuperannuationFundLookup> GetDataObjectList()
    {
      // Each call goes to the service; this controller never reads the lookup cache.
      var dataList = ObjectService.GetAllSuperannuationFundLookups();

      // Sorting is skipped for a null or single-entry list, so null is returned as is and a
      // one-item list keeps its own order.
      if (dataList != null && dataList.Count() > 1)
      {
        return dataList.OrderBy(a => a.Description);
      }
      return dataList;
    }

    #endregion

    #region public methods
    /// <summary>
    /// Performs the easy add.
    /// </summary>
    /// <param name="sourceText">The source text.</param>
    /// <returns></returns>
    public UISuperannuationFund PerformEasyAdd(string sourceText)
    {
      // A validation failure is handled here and turned into a null result, so callers must treat
      // null as "nothing was added".
      var service = Context.CreateService<IEasyAddSuperannuationFundService>();

      try
      {
        var newObject = service.GetNewItem(sourceText);
        // The inserted object replaces the new one, so the UI model wraps what the service
        // returned from the insert.
        newObject = service.Insert(newObject);

        return new UISuperannuationFund(newObject);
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
    public override ISuperannuationFundLookup GetLookupById(int id, params object[] otherInfo)
    {
      return GetLookupById(ObjectService, id);
    }

    /// <summary>
    /// Gets the lookup by ID.
    /// </summary>
    /// <param name="service">The lookup service implementation</param>
    /// <param name="id">The lookup's ID.</param>
    /// <returns>The Lookup object.</returns>
    public static ISuperannuationFundLookup GetLookupById(IPresentationLookupService service, int id)
    {
      return service.GetSuperannuationFundLookupById(id);
    }
    #endregion

    #region short properties
    // Caching to be used for response time speed up in Data Entry
    private short _maxLength = Int16.MaxValue;

    /// <summary>
    /// Gets the max length from the ui business rule.
    /// </summary>
    /// <returns></returns>
    public short GetMaxLength()
    {
      // Int16.MaxValue marks "not looked up yet"; if no usable rule is found it stays set, and the
      // rules are looked up again on the next call.
      if (_maxLength == Int16.MaxValue)
      {
        var rules = this.Context.GetObjectRules(typeof(UISuperannuationFund));
        // When the context holds no rules for the type, a blank fund is built and wired to the
        // fund service only to read its rules.
        if (rules == null || rules.Count() == 0)
        {
          // Check whether its retrieved from service
          var superannuationFundService = Context.CreateService<ISuperannuationFundService>();
          var g = superannuationFundService.GetNewItem();
          var uiSuperannuationFund = (UIObject)ConstructUIModel<ISuperannuationFund, UISuperannuationFund>(g);
          // The context and validator must be set before GetObjectRules is called on the model.
          uiSuperannuationFund.SetContext(Context);
          uiSuperannuationFund.SetValidator(superannuationFundService);
          rules = uiSuperannuationFund.GetObjectRules();
        }     
        var propertyName = "Description";
        // SingleOrDefault throws if more than one max-length rule exists for Description.
        var prop = rules.Where(x => x.ObjectType == typeof(UISuperannuationFund) && x.PropertyName == propertyName &&
                                    x.RuleTag == "CommonBusinessRules.StringMaxLength").SingleOrDefault();
        if (prop != null && prop.Parameters != null && prop.Parameters.Count() > 0)
        {
          short num;
          // Only the first rule parameter is read; a value that does not parse as a short leaves
          // the length unchanged.
          if (short.TryParse(prop.Parameters.ElementAt(0).Value, out num))
            _maxLength = num;
        }
      }
      return _maxLength;
    }
    #endregion
  }
}
