using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UISupplier : UIEntity<ISupplier>
    {
        public UISupplier()
        {
        }

        public UISupplier(ISupplier supplier) : base(supplier)
        {
        }
    }
}
