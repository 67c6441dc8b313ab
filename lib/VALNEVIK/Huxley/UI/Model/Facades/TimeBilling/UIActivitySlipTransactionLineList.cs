/*
 * Keeps a bound list of line facades in step with the transaction's own list of line records. The
 * base list starts with one facade per record, in the same order. Every insert, replace and remove
 * is done on the record list, at the same index, before the base list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>The slips of an activity slip transaction; adding or removing one here does so in the transaction.</summary>
    public class UIActivitySlipTransactionLineList : BindingList<UIActivitySlipTransactionLine>
    {
        private readonly IList<IActivitySlipTransactionLine> _store;

        public UIActivitySlipTransactionLineList(IList<IActivitySlipTransactionLine> store)
            : base(store.Select(l => new UIActivitySlipTransactionLine(l)).ToList())
        {
            _store = store;
        }

        protected override void InsertItem(int index, UIActivitySlipTransactionLine item)
        {
            // The record list changes first, so if it throws, the bound list is left untouched and
            // the two stay in step.
            _store.Insert(index, item.BusinessObject);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, UIActivitySlipTransactionLine item)
        {
            _store[index] = item.BusinessObject;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _store.RemoveAt(index);
            base.RemoveItem(index);
        }
    }
}
