/*
 * Keeps a bindable list of move line facades in step with the move's own line list. Inserts,
 * removals and clears are applied to the backing list first, then to this view, so both keep the
 * same lines in the same order.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>The lines of a move: lines added or removed here are added to or removed from the move's own lines.</summary>
    public class UIInventoryMoveEventLineList : UIObjectList<UIInventoryMoveEventLine, IInventoryMoveEventLine>
    {
        private readonly IList<IInventoryMoveEventLine> _lines;

        public UIInventoryMoveEventLineList(IList<IInventoryMoveEventLine> lines) : base(lines)
        {
            _lines = lines;
        }

        protected override void InsertItem(int index, UIInventoryMoveEventLine item)
        {
            // Skips the backing insert when the line object is already present, so an existing
            // line is not added twice.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }

        /// <summary>
        /// Empties the backing list too, so both lists end up empty together.
        /// </summary>
        protected override void ClearItems()
        {
            _lines?.Clear();
            base.ClearItems();
        }
    }
}
