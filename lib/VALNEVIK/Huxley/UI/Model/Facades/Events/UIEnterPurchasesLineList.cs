using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// The lines of a purchase being entered, freight line apart: adding, inserting or removing
    /// one here does so in the purchase, and a removed line is told to those who listen.
    /// </summary>
    public class UIEnterPurchasesLineList<TLine> : BindingList<TLine> where TLine : UIEnterPurchasesLine
    {
        private readonly IList<IPurchaseLineBase> _store;
        private readonly IUIEnterPurchases _parent;
        private readonly Func<LayoutType> _layout;

        public UIEnterPurchasesLineList(IList<IPurchaseLineBase> store, IUIEnterPurchases parent, Func<LayoutType> layout, Func<IPurchaseLineBase, TLine> wrap)
        {
            _store = store;
            _parent = parent;
            _layout = layout;
            RaiseListChangedEvents = false;
            foreach (var line in store.Where(l => l.LineType != EnterPurchasesLineTypes.Freight).ToList())
            {
                var uiLine = wrap(line);
                Attach(uiLine);
                // Added as the list adds a line, so a change to it is told (and the totals follow) as for lines added later.
                base.InsertItem(Count, uiLine);
            }
            RaiseListChangedEvents = true;
        }

        public event Action<UIObject> ItemRemoved;

        public LayoutType LayoutType => _layout();

        /// <summary>Puts a line at that position, in the purchase too.</summary>
        public void PerformInsertItem(int index, TLine item)
        {
            InsertItem(index, item);
        }

        protected override void InsertItem(int index, TLine item)
        {
            _store.Insert(StoreIndex(index), item.BusinessObject);
            Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, TLine item)
        {
            _store[_store.IndexOf(this[index].BusinessObject)] = item.BusinessObject;
            Attach(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            _store.Remove(item.BusinessObject);
            base.RemoveItem(index);
            ItemRemoved?.Invoke(item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }

        private void Attach(TLine line)
        {
            if (line.Context == null && _parent.Context != null)
            {
                line.SetContext(_parent.Context);
            }
            line.InjectParentUIEvent(_parent);
        }

        /// <summary>Where a line at that position goes in the purchase: before the line now there, else before the freight line.</summary>
        private int StoreIndex(int index)
        {
            if (index < Count)
            {
                return _store.IndexOf(this[index].BusinessObject);
            }
            var freight = _store.FirstOrDefault(l => l.LineType == EnterPurchasesLineTypes.Freight);
            return freight == null ? _store.Count : _store.IndexOf(freight);
        }
    }
}
