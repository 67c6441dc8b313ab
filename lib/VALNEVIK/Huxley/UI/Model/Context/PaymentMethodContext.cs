using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class PaymentMethodContext : UIContext
    {
        public PaymentMethodContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The stored record of that id in a container, or null when there is none.</summary>
        public IPaymentMethodContainer GetContainerObject(int id)
        {
            var item = CreateService<IPaymentMethodService>(false).GetItemById(id);
            return item == null ? null : new PaymentMethodContainer { PaymentMethod = item };
        }
    }
}
