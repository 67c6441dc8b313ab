using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemLookup : UIObject<IItemLookup>
    {
        public UIItemLookup()
        {
        }

        public UIItemLookup(IItemLookup lookup) : base(lookup)
        {
        }

        public bool IsInactive => BusinessObject.IsInactive;

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public bool IsInventoried => BusinessObject.IsInventoried;
    }
}
