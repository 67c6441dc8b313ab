/*
 * Resolves an optional tax code id to a UI tax code, looking first among the context's reference
 * objects and then through the tax code service, and binds the result to the controller's context
 * with the service as validator. Null or zero ids, and ids found in neither place, give null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.TaxCode
{
  public static class TaxCodeExtensionMethods
  {
    public static UITaxCode GetTaxCodeByID(this BaseController controller, int? id)
    {
      if (id == null)
        return null;

      if (id.Value == 0)
        return null;

      var service = controller.Context.CreateService<ITaxCodeService>();

      ITaxCode taxcode;
      controller.Context.TryGetReferenceObject(id.Value, out taxcode);
      if (taxcode == null)
      {
        taxcode = service.GetItemById(id.Value);
      }
      
      if (taxcode != null)
      {
          var ot = new UITaxCode(taxcode);
          ot.SetContext(controller.Context);
          ot.SetValidator(service);
          return ot;
      }
      return null;

    }
  }
}
