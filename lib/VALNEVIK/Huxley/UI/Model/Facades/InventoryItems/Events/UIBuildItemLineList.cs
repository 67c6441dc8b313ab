/*
 * Keeps a bindable list of build line facades in step with the build's own line list. The insert
 * and remove overrides apply each change to the backing list first, then to this view. Lines added
 * from the grid get the list's context, so position i in the view matches position i in the
 * backing list as long as both start in the same order.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    /// <summary>The lines of a build: lines added or removed here are added to or removed from the build's own lines.</summary>
    public class UIBuildItemLineList : UIObjectList<UIBuildItemLine, IBuildItemEventLine>
    {
        private readonly IList<IBuildItemEventLine> _lines;

        public UIBuildItemLineList(IList<IBuildItemEventLine> lines) : base(lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// Creates a line that wraps a new BuildItemLine and gives it the list's context. Add then
        /// routes it through InsertItem at the end, which puts it into the backing list as well.
        /// </summary>
        protected override object AddNewCore()
        {
            var line = new UIBuildItemLine(new BuildItemLine());
            line.SetContext(Context);
            Add(line);
            return line;
        }

        protected override void InsertItem(int index, UIBuildItemLine item)
        {
            // Skips the backing insert when the line object is already there, so a line the build
            // already holds is not added twice.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Removes by object reference, not by index, and before the base removal so that
            // this[index] still refers to the item being removed.
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
