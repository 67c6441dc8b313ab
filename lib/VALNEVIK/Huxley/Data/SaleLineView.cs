using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The lines of a sale seen as sale event lines; adding or removing one here does so in the sale.</summary>
    public class SaleLineView : Collection<ISaleEventLine>
    {
        private readonly List<SaleLine> _lines;

        public SaleLineView(List<SaleLine> lines) : base(lines.Cast<ISaleEventLine>().ToList())
        {
            _lines = lines;
        }

        protected override void InsertItem(int index, ISaleEventLine item)
        {
            base.InsertItem(index, item);
            _lines.Insert(index, (SaleLine)item);
        }

        protected override void SetItem(int index, ISaleEventLine item)
        {
            base.SetItem(index, item);
            _lines[index] = (SaleLine)item;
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
