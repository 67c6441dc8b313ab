using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    public class UIBuildItem : UIEntity<IBuildItemEvent>
    {
        public UIBuildItem()
        {
        }

        public UIBuildItem(IBuildItemEvent businessObject) : base(businessObject)
        {
        }
    }
}
