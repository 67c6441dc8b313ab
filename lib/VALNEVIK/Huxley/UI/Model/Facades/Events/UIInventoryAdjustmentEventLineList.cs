/*
 * Keeps a bindable list of UI lines in step with the adjustment's own business line list. The base
 * list is built over that same business list, and the constructor attaches the parent adjustment
 * to every wrapped line. Inserts and removals are mirrored into the business list before the base
 * list changes. New lines come from GetNewLineItem, which sets the context and parent before the
 * line is added.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The lines of an inventory adjustment: lines added or removed here are added to or removed from the adjustment's own lines.</summary>
    public class UIInventoryAdjustmentEventLineList : UIObjectList<UIInventoryAdjustmentEventLine, IInventoryAdjustmentEventLine>
    {
        /// <summary>
        /// The business line list shared with the adjustment; the overrides guard against it being
        /// null.
        /// </summary>
        private readonly IList<IInventoryAdjustmentEventLine> _lines;
        private readonly UIInventoryAdjustmentEvent _parent;

        public UIInventoryAdjustmentEventLineList(IList<IInventoryAdjustmentEventLine> lines, UIInventoryAdjustmentEvent parent) : base(lines)
        {
            _lines = lines;
            _parent = parent;
            // The base constructor has already wrapped each business line, so this loop only
            // attaches the parent.
            foreach (var line in this)
            {
                line.InjectParentUIEvent(parent);
            }
        }

        /// <summary>A new line of the adjustment, not yet in the list.</summary>
        public UIInventoryAdjustmentEventLine GetNewLineItem()
        {
            // The new line is not yet in the list; AddNewCore adds it, and through InsertItem its
            // business object is added too.
            var line = new UIInventoryAdjustmentEventLine(new InventoryAdjustmentLine());
            line.SetContext(Context);
            line.InjectParentUIEvent(_parent);
            return line;
        }

        protected override object AddNewCore()
        {
            var line = GetNewLineItem();
            Add(line);
            return line;
        }

        protected override void InsertItem(int index, UIInventoryAdjustmentEventLine item)
        {
            // _lines is still null while the base constructor runs, so inserts made then leave the
            // business list alone. The Contains check keeps a business line that is already
            // present from being inserted twice.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The business object is read before the base removal, since this[index] no longer
            // refers to it afterwards.
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
