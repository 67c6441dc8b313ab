/*
 * A bindable list of UI models that is aware of its context. The generic form adds typed access
 * and reloading from business objects. It redeclares Clear, Count and the indexer with new because
 * IBindingList and IList<TUIEnt> both declare them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIModelList : IBindingList, IUIContextInjector
    {
        void Cleanup();
        void ResetList();
        void InvokeListChanged();
    }

    /// <summary>A bindable list of UI models built from business objects.</summary>
    public interface IUIModelList<TUIEnt, TPubBusObj> : IUIModelList, IList<TUIEnt>
    {
        void ReloadItems(IEnumerable<TPubBusObj> items);
        new void Clear();
        new int Count { get; }
        new TUIEnt this[int index] { get; set; }
    }
}
