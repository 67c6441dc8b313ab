/*
 * Extends the bindable UI model list with a shared validator and a single UIPropertyChanged event.
 * Every inserted item gets the current validator and is subscribed to, while removing or clearing
 * items unsubscribes them. Item changes are forwarded with the item as sender, unless
 * SuppressUIPropertyChanged is set.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>
    /// A list of editable UI models: each item gets the list's validator, and each item's change
    /// is passed on as the list's own.
    /// </summary>
    public class UIEntityList<TUIEnt, TPubBusObj> : UIObjectList<TUIEnt, TPubBusObj>, IUIEntityList<TUIEnt, TPubBusObj>
        where TUIEnt : class, IUIObject<TPubBusObj>
        where TPubBusObj : class
    {
        private IValidator _validator;

        public UIEntityList()
        {
        }

        public UIEntityList(IEnumerable<TPubBusObj> items) : base(items)
        {
        }

        public event EventHandler<UIPropertyChangedEventArgs> UIPropertyChanged;

        public bool SuppressUIPropertyChanged { get; set; }

        /// <summary>
        /// Applies the validator to the current items immediately; items added later receive it in
        /// InsertItem.
        /// </summary>
        public void SetValidator(IValidator validator)
        {
            _validator = validator;
            foreach (var item in this)
            {
                item.SetValidator(validator);
            }
        }

        protected override void InsertItem(int index, TUIEnt item)
        {
            if (_validator != null)
            {
                item.SetValidator(_validator);
            }
            item.UIPropertyChanged += ItemUIPropertyChanged;
            // The validator and handler are attached before the base insert, which then applies
            // the context and raises the list change. A bound view therefore sees a fully prepared
            // item.
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].UIPropertyChanged -= ItemUIPropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Unsubscribes before the base call empties the list, because afterwards the items can
            // no longer be reached to detach them.
            foreach (var item in this)
            {
                item.UIPropertyChanged -= ItemUIPropertyChanged;
            }
            base.ClearItems();
        }

        private void ItemUIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            if (!SuppressUIPropertyChanged)
            {
                UIPropertyChanged?.Invoke(sender, e);
            }
        }
    }
}
