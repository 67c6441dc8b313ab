/*
 * Read-only wrapper over an item lookup row, plus an implicit conversion to the full item wrapper.
 * The conversion resolves the row's Id through the lookup's context and passes that context on, so
 * the new item can resolve its own references.
 */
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

        /// <summary>The whole item behind the lookup row, read from the company file; none when it is not there.</summary>
        public static implicit operator UIItem(UIItemLookup lookup)
        {
            VALNEVIK.Huxley.API.Entities.IItem item;
            // Null comes back for a null lookup, an empty wrapper, a missing context or an Id the
            // context cannot find, so assigning a lookup to a UIItem can yield null.
            if (lookup?.BusinessObject == null || lookup.Context == null || !lookup.Context.TryGetReferenceObject(lookup.Id, out item))
            {
                return null;
            }
            var uiItem = new UIItem(item);
            uiItem.SetContext(lookup.Context);
            return uiItem;
        }

        public bool IsInactive => BusinessObject.IsInactive;

        public int Id => BusinessObject.Id;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public bool IsInventoried => BusinessObject.IsInventoried;
    }
}
