/*
 * Supplies payment method lookups to the lookup base controller, taken from the context's lookup
 * cache when present and otherwise from the lookup service, then sorted by description. It also
 * works out a maximum text length from the string-length business rule on the payment method
 * model's Description property. The parsed length is kept in a field so later calls skip the rule
 * search. Lookup by id goes through a static helper that other code can call with its own service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class PaymentMethodLookupController : BaseLookupController<IPresentationLookupService, IPaymentMethodLookup, UIPaymentMethodLookup, IPaymentMethod, Huxley.API.Services.Entities.IPaymentMethodService>
	{
		/// <summary>
		/// Overridden to check the cache first.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IPaymentMethodLookup> GetDataObjectList()
		{
      IEnumerable<IPaymentMethodLookup> cachedData;
      // On a cache miss the full list comes from the lookup service instead.
      if (!Context.TryGetLookupData<IPaymentMethodLookup>(out cachedData))
      {
        cachedData = this.ObjectService.GetAllPaymentMethodLookups();
      }
      // Sorting is skipped for a null, empty or single-item list, which is returned as it is.
      if (cachedData != null && cachedData.Count() > 1)
      {
        return cachedData.OrderBy(a => a.Description);
      }
      return cachedData;
		}

    /// <summary>
    /// Return the length of the Number field on PaymentMethod entity
    /// </summary>
    /// <returns></returns>
    public short GetMaxLength()
    {
      // short.MaxValue marks the length as not yet found. If no rule matches or its value fails to
      // parse, the field keeps that value and the next call searches the rules again.
      if (_maxLength == short.MaxValue)
      {
        var allObjectRules = Context.GetObjectRules(typeof(VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases.UIPaymentMethod));
        // If there are no cached rules, create a view model object to get them.
        if (allObjectRules == null || allObjectRules.Count() == 0)
        {
          // A blank item from the service is wrapped in a payment method model, given the context
          // and the service as validator, and then asked for its rules.
          var service = Context.CreateService<Huxley.API.Services.Entities.IPaymentMethodService>(false);
          var item = service.GetNewItem();
          var tempModelItem = (UIObject)this.ConstructUIModel<IPaymentMethod, UIPaymentMethod>(item);
          tempModelItem.SetContext(this.Context);
          tempModelItem.SetValidator(service);
          allObjectRules = tempModelItem.GetObjectRules();
        }
        var propertyName = nameof(UIPaymentMethod.Description);
        // Despite the summary above, the rule searched for is the string max-length rule on the
        // Description property.
        var rule =
          allObjectRules.Where(x => x.ObjectType == typeof (VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases.UIPaymentMethod) && x.PropertyName == propertyName && x.RuleTag == "CommonBusinessRules.StringMaxLength")
            .FirstOrDefault();
        if (rule != null && rule.Parameters != null && rule.Parameters.Count() > 0)
        {
          var value = rule.Parameters.ElementAt(0).Value;
          short result = short.MaxValue;
          // The rule's first parameter holds the length as text. For example, "30" parses to 30
          // and is stored in _maxLength; a non-numeric value leaves the field unchanged.
          if (short.TryParse(value, out result))
          {
            _maxLength = result;
          }
        }
      }
      return _maxLength;
    }

	    public override IPaymentMethodLookup GetLookupById(int id, params object[] otherInfo)
	    {
	        return GetLookupById(this.ObjectService, id);
	    }

	    /// <summary>
	    /// Static so callers holding a lookup service can fetch one lookup by id without a
	    /// controller instance; the instance override passes its own ObjectService.
	    /// </summary>
	    public static IPaymentMethodLookup GetLookupById(IPresentationLookupService service, int id)
	    {
	        return service.GetPaymentMethodLookupById(id);
	    }

    private short _maxLength = short.MaxValue;
	}
}
