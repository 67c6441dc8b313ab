/*
 * Keeps a BindingList of UI models built by reflection from business objects, passing a shared
 * context to each one. Items receive the context on insert and again whenever SetContext is
 * called. ReloadItems replaces the whole content with per-item list change events switched off,
 * then raises a single reset so bound controls redraw only once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>
    /// A bindable list of UI models, each made from a business object through the model's
    /// constructor that takes it.
    /// </summary>
    public class UIModelList<TUIEnt, TPubBusObj> : BindingList<TUIEnt>, IUIModelList<TUIEnt, TPubBusObj>
        where TUIEnt : class, IUIObject<TPubBusObj>
        where TPubBusObj : class
    {
        public UIModelList()
        {
        }

        public UIModelList(IEnumerable<TPubBusObj> items)
        {
            AddBusinessObjects(items);
        }

        public IUIContext Context { get; private set; }

        public virtual void SetContext(IUIContext context)
        {
            Context = context;
            foreach (var item in this)
            {
                item.SetContext(context);
            }
        }

        public void ReloadItems(IEnumerable<TPubBusObj> items)
        {
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                // The earlier event flag is restored in the finally block even if building a model
                // throws. The reset is raised only after a reload that completes.
                ClearItems();
                AddBusinessObjects(items);
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }
            InvokeListChanged();
        }

        public void ResetList()
        {
            ClearItems();
        }

        public void Cleanup()
        {
            // Iterates a copy, so the loop still works if an item's cleanup changes this list.
            foreach (var item in this.ToList())
            {
                item.Cleanup();
            }
        }

        public void InvokeListChanged()
        {
            ResetBindings();
        }

        protected virtual TUIEnt CreateUIModel(TPubBusObj businessObject)
        {
            // Requires TUIEnt to have a public constructor taking the business object; without
            // one, Activator throws.
            return (TUIEnt)Activator.CreateInstance(typeof(TUIEnt), businessObject);
        }

        protected override void InsertItem(int index, TUIEnt item)
        {
            if (Context != null)
            {
                item.SetContext(Context);
            }
            base.InsertItem(index, item);
        }

        private void AddBusinessObjects(IEnumerable<TPubBusObj> items)
        {
            // A null sequence adds nothing and leaves the current items in place.
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                Add(CreateUIModel(item));
            }
        }
    }
}
