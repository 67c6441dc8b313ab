/*
 * Typed list pairing UIItem with IItem. Both constructors hand everything to the base list and add
 * no behaviour.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemList : UIEntityList<UIItem, IItem>
    {
        public UIItemList()
        {
        }

        public UIItemList(IEnumerable<IItem> items) : base(items)
        {
        }
    }
}
