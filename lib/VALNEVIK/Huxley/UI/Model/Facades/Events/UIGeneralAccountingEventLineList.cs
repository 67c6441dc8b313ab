/*
 * Keeps a bindable list of journal line facades in step with the journal's own line list. New rows
 * get a fresh line object and enter through Add, and every insert and removal is mirrored on the
 * underlying list.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The lines of a journal: lines added or removed here are added to or removed from the journal's own lines.</summary>
    public class UIGeneralAccountingEventLineList : UIObjectList<UIGeneralAccountingEventLine, IGeneralAccountingEventLine>
    {
        private readonly IList<IGeneralAccountingEventLine> _lines;

        public UIGeneralAccountingEventLineList(IList<IGeneralAccountingEventLine> lines) : base(lines)
        {
            _lines = lines;
        }

        protected override object AddNewCore()
        {
            var line = new UIGeneralAccountingEventLine(ARLiveDynamicType<IGeneralAccountingEventLine>.NewInstance());
            Add(line);
            return line;
        }

        protected override void InsertItem(int index, UIGeneralAccountingEventLine item)
        {
            // A line whose business object is already in the journal's list is not inserted a
            // second time; the same index is used in both lists.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The business object leaves the journal's list first, while this[index] still names
            // it.
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
