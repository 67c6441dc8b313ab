using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItem : UIEntity<IItem>
    {
        public UIItem()
        {
        }

        public UIItem(IItem businessObject) : base(businessObject)
        {
        }
    }
}
