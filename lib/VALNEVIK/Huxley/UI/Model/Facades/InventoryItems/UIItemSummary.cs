/*
 * Read-only wrapper exposing an item summary's Id, number, name and active flag. Each value is
 * read from the wrapped summary on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemSummary : UIObject<IItemSummary>
    {
        public UIItemSummary()
        {
        }

        public UIItemSummary(IItemSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public bool IsActive => BusinessObject.IsActive;
    }
}
