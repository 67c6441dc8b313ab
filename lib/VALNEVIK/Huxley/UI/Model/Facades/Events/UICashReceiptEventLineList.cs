/*
 * Keeps the screen's line models and the receipt's stored line objects in step: every insert or
 * removal on this list is repeated on the stored list at the same position.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The lines of a receipt: lines added or removed here are added to or removed from the receipt's own lines.</summary>
    public class UICashReceiptEventLineList : UIObjectList<UICashReceiptEventLine, ICashReceiptEventLineBase>
    {
        private readonly IList<ICashReceiptEventLineBase> _lines;

        public UICashReceiptEventLineList(IList<ICashReceiptEventLineBase> lines) : base(lines)
        {
            _lines = lines;
        }

        protected override object AddNewCore()
        {
            // Add runs through InsertItem, so the new object also joins the stored lines.
            var line = new UICashReceiptEventLine(new CashReceiptLine());
            Add(line);
            return line;
        }

        protected override void InsertItem(int index, UICashReceiptEventLine item)
        {
            // The stored list is skipped when null, and an object it already holds is not added a
            // second time.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The stored object is removed before the base call, while this[index] still returns
            // the line.
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
