/*
 * Binding lists that wrap PObj business objects in UIObj UI objects for data binding. The
 * constructors and RefreshItems turn each source item into a UI object, using the constructor
 * delegate when one was given and reflection otherwise, then attach the stored context.
 * RefreshItems can rebuild on a background thread; a private lock serialises clearing and
 * refilling, and notifications are switched off during the refill and replaced by one Reset. The
 * subclass adds an interface-typed indexer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using System.ComponentModel;

namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    public class IUIObjectBindingList<IUIObj, UIObj, PObj> : UIObjectBindingList<UIObj, PObj>
        where UIObj : class, IUIObject
        where PObj : class
        where IUIObj : class
    {
        /// <summary>
        /// Hides the base indexer; an item that does not implement IUIObj comes back as null
        /// instead of throwing.
        /// </summary>
        public new IUIObj this[int index] => base[index] as IUIObj;

        internal void InvokeListModified(IUIObj item)
        {
            // Raises ItemChanged at the item's position instead of a full Reset.
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, IndexOf(item as UIObj)));
        }
    }

    public class UIObjectBindingList<UIObj, PObj> : BindingList<UIObj>, IBindingListWithBackgroundRefresh
        where PObj : class
        where UIObj : class, IUIObject
    {
        #region Properties

        public event EventHandler BackgroundRefreshCompleted;

        public bool RefreshItemsInBackground { get; set; }

        #region Ctor

        private object _lock = new object();
        internal UIObjectBindingList()
        {
            RefreshItemsInBackground = false;
        }

        internal UIObjectBindingList(IEnumerable<PObj> source, IUIContext context)
        {
            RefreshItemsInBackground = false;
            _context = context;
            if (source != null)
                foreach (var item in source)
                {
                    var pubBusObj = item as PObj;
                    // Reflection needs UIObj to have a public constructor that takes one PObj, or
                    // CreateInstance throws. A null source leaves the list empty.
                    var uiObj = (UIObj)Activator.CreateInstance(typeof(UIObj), pubBusObj);
                    if (context != null)
                        uiObj.SetContext(context);

                    Add(uiObj);
                }
        }

        private IUIContext _context;

        // ReSharper disable once IdentifierTypo
        private ConstructorDelegate<UIObj> _ctor;

        /// <summary>
        /// With a null ctor this builds the list the same way as the two-argument constructor. The
        /// delegate is also kept for later RefreshItems calls.
        /// </summary>
        internal UIObjectBindingList(IEnumerable<PObj> source, IUIContext context, ConstructorDelegate<UIObj> ctor)
        {
            _ctor = ctor;
            RefreshItemsInBackground = false;
            _context = context;
            if (source != null)
                if (_ctor != null)
                {
                    foreach (var item in source)
                    {
                        var uiObj = _ctor.Invoke(item);
                        if (context != null)
                            uiObj.SetContext(context);
                        Add(uiObj);
                    }
                }
                else
                    foreach (var item in source)
                    {
                        var pubBusObj = item as PObj;
                        var uiObj = (UIObj)Activator.CreateInstance(typeof(UIObj), pubBusObj);
                        if (context != null)
                            uiObj.SetContext(context);
                        Add(uiObj);
                    }
        }
        public delegate UIObj ConstructorDelegate<T>(PObj obj);

        #endregion

        #endregion

        #region Implementation

        #region RefreshItems

        internal void RefreshItems(IEnumerable<PObj> source)
        {
            if (RefreshItemsInBackground)
            {
                // Thread.Start with an argument binds to the object overload of RefreshItemsCore,
                // which raises BackgroundRefreshCompleted. The synchronous call below binds to the
                // IEnumerable<PObj> overload, so that event is raised only on the background path.
                var thread = new Thread(RefreshItemsCore) { IsBackground = true };
                thread.Start(source);
            }
            else
                RefreshItemsCore(source);
        }

        private void RefreshItemsCore(object source)
        {
            // A null or wrongly typed source skips the rebuild but still raises the completion
            // event.
            var src = source as IEnumerable<PObj>;
            if (src != null) RefreshItemsCore(src);
            BackgroundRefreshCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshItemsCore(IEnumerable<PObj> source)
        {
            // ClearItems takes this same lock again. Monitor locks are reentrant, so this does not
            // deadlock.
            lock (_lock)
            {
                // Clearing happens while notifications are still on, so bound views see the list
                // empty first. The adds that follow are silent, and a single Reset comes after
                // them.
                ClearItems();
                RaiseListChangedEvents = false;
                if (_ctor != null)
                    foreach (var item in source)
                    {
                        var uiObj = _ctor.Invoke(item);
                        if (_context != null)
                            uiObj.SetContext(_context);
                        Add(uiObj);
                    }
                else
                    foreach (var item in source)
                    {
                        var pubBusObj = item as PObj;
                        var uiObj = (UIObj)Activator.CreateInstance(typeof(UIObj), pubBusObj);
                        if (_context != null)
                            uiObj.SetContext(_context);
                        Add(uiObj);
                    }
            }

            RaiseListChangedEvents = true;
            InvokeListChanged();
        }

        #endregion

        #region ClearItems
        protected override void ClearItems()
        {
            lock (_lock)
            {
                base.ClearItems();
            }
            // Raised after the lock is released, so handlers do not run while the lock is held.
            InvokeListChanged();
        }
        #endregion

        internal void InvokeListChanged()
        {
            // A Reset asks bound consumers to reread the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, 0));
        }
        internal void InvokeListModified(UIObj item)
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, IndexOf(item)));
        }

        #endregion
    }
}
