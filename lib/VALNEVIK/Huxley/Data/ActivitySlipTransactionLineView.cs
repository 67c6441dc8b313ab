/*
 * Keeps an interface-typed collection in step with a concrete line list, copying every insert,
 * replace, remove and clear onto that list at the same index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>The lines of an activity slip transaction; adding or removing one here does so in the transaction.</summary>
    public class ActivitySlipTransactionLineView : Collection<IActivitySlipTransactionLine>
    {
        private readonly List<ActivitySlipTransactionLine> _lines;

        /// <summary>
        /// The base collection gets its own copy of the lines, so both lists start equal and each
        /// override must change both at the same index to keep them aligned.
        /// </summary>
        public ActivitySlipTransactionLineView(List<ActivitySlipTransactionLine> lines) : base(lines.Cast<IActivitySlipTransactionLine>().ToList())
        {
            _lines = lines;
        }

        protected override void InsertItem(int index, IActivitySlipTransactionLine item)
        {
            base.InsertItem(index, item);
            // Only ActivitySlipTransactionLine items can be added here; any other implementation
            // makes the cast throw.
            _lines.Insert(index, (ActivitySlipTransactionLine)item);
        }

        protected override void SetItem(int index, IActivitySlipTransactionLine item)
        {
            base.SetItem(index, item);
            _lines[index] = (ActivitySlipTransactionLine)item;
        }

        protected override void RemoveItem(int index)
        {
            // An index out of range throws in the base call before the concrete list is touched.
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
