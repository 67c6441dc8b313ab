/*
 * Read-only binding wrapper over an item summary row. Every property reads the wrapped row on each
 * access, so nothing is cached, no change notices are raised and nothing is ever written back.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemCopyFromSummary : UIObject<IItemCopyFromSummary>
    {
        public UIItemCopyFromSummary()
        {
        }

        public UIItemCopyFromSummary(IItemCopyFromSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public bool IsSold => BusinessObject.IsSold;

        public bool IsPurchased => BusinessObject.IsPurchased;

        public bool IsInventoried => BusinessObject.IsInventoried;
    }
}
