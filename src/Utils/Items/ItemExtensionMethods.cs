/*
 * Turns an optional id into a UI item by loading the item through the item service and binding it
 * to the controller's context, with that service as its validator; a null id or an id the service
 * cannot find yields null.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Items
{
  public static class ItemExtensionMethods
  {
    public static UIItem GetItemByID(this BaseController controller, int? id)
    {
      if (id == null)
        return null;

      var service = controller.Context.CreateService<IIntItemService>();
      var item = service.GetItemById(id.Value);
      if (item != null)
      {
        var oi = new UIItem(item);
        oi.SetContext(controller.Context);
        oi.SetValidator(service);
        return oi;
      }
      return null;

    }
  }
}
