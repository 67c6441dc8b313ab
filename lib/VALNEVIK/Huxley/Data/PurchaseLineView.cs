using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The lines of a bill seen as purchase event lines; adding or removing one here does so in the bill.</summary>
    public class PurchaseLineView : Collection<IPurchaseEventLine>
    {
        private readonly List<PurchaseLine> _lines;

        public PurchaseLineView(List<PurchaseLine> lines) : base(lines.Cast<IPurchaseEventLine>().ToList())
        {
            _lines = lines;
        }

        protected override void InsertItem(int index, IPurchaseEventLine item)
        {
            base.InsertItem(index, item);
            _lines.Insert(index, (PurchaseLine)item);
        }

        protected override void SetItem(int index, IPurchaseEventLine item)
        {
            base.SetItem(index, item);
            _lines[index] = (PurchaseLine)item;
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _lines.RemoveAt(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _lines.Clear();
        }
    }
}
