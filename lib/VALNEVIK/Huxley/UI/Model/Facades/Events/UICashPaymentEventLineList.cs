/*
 * Keeps a wrapper list of payment lines in step with the payment's own line list. The same list
 * passed to the base is kept, and every insert or removal made through the wrapper is repeated on
 * it at the same position.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The lines of a payment: lines added or removed here are added to or removed from the payment's own lines.</summary>
    public class UICashPaymentEventLineList : UIObjectList<UICashPaymentEventLine, ICashPaymentEventLineBase>
    {
        private readonly IList<ICashPaymentEventLineBase> _lines;

        public UICashPaymentEventLineList(IList<ICashPaymentEventLineBase> lines) : base(lines)
        {
            _lines = lines;
        }

        protected override object AddNewCore()
        {
            // Each new row gets a fresh cash payment line. Add ends in InsertItem, so the line
            // also reaches the payment's lines.
            var line = new UICashPaymentEventLine(new CashPaymentLine());
            Add(line);
            return line;
        }

        protected override void InsertItem(int index, UICashPaymentEventLine item)
        {
            // The Contains check keeps a line already in the payment's list from being added
            // twice; with no list, only the wrapper changes.
            if (_lines != null && !_lines.Contains(item.BusinessObject))
            {
                _lines.Insert(index, item.BusinessObject);
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Public way into the protected InsertItem, with the same syncing to the payment's lines.
        /// </summary>
        public void PerformInsertItem(int index, UICashPaymentEventLine item)
        {
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The entity is read before the base removal, because the index no longer points at it
            // afterwards; the payment's list removes it by value.
            _lines?.Remove(this[index].BusinessObject);
            base.RemoveItem(index);
        }
    }
}
