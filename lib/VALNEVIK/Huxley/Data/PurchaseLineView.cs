using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The lines of a purchase seen as lines of a kind; adding or removing one here does so in the purchase.</summary>
    public class PurchaseLineView<T> : Collection<T> where T : class
    {
        private readonly List<PurchaseLine> _lines;

        public PurchaseLineView(List<PurchaseLine> lines) : base(AsKinds(lines).Cast<T>().ToList())
        {
            _lines = lines;
        }

        /// <summary>A plain line that names an item is kept from now on as an item line.</summary>
        private static List<PurchaseLine> AsKinds(List<PurchaseLine> lines)
        {
            for (var i = 0; i < lines.Count; i++)
            {
                if (lines[i].ItemId.HasValue && lines[i].GetType() == typeof(PurchaseLine))
                {
                    lines[i] = lines[i].CopyAs<PurchaseItemLine>();
                }
            }
            return lines;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _lines.Insert(index, (PurchaseLine)(object)item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _lines[index] = (PurchaseLine)(object)item;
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
