using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class ShippingMethodContext : UIContext
    {
        public ShippingMethodContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The stored record of that id in a container, or null when there is none.</summary>
        public IShippingMethodContainer GetContainerObject(int id)
        {
            var item = CreateService<IShippingMethodService>(false).GetItemById(id);
            return item == null ? null : new ShippingMethodContainer { ShippingMethod = item };
        }
    }
}
