using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The lines of a sale seen as sale event lines; adding or removing one here does so in the sale.</summary>
    public class SaleLineView : SaleLineView<ISaleEventLine>
    {
        public SaleLineView(List<SaleLine> lines) : base(lines)
        {
        }
    }

    /// <summary>The lines of a sale seen as lines of one kind; adding or removing one here does so in the sale.</summary>
    public class SaleLineView<T> : Collection<T> where T : class
    {
        private readonly List<SaleLine> _lines;

        public SaleLineView(List<SaleLine> lines) : base(lines.Cast<T>().ToList())
        {
            _lines = lines;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _lines.Insert(index, (SaleLine)(object)item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _lines[index] = (SaleLine)(object)item;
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
