/*
 * Holds lookup control state: a data list with a dirty flag, a selected item reference with a
 * refresh event, a list-change toggle, and a forced reload.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public interface IBaseLookupController
    {
        bool IsDataListDirty { get; }
        object DataList { get; }
        IUIObject SelectedItemReference { get; set; }
        event EventHandler SelectedItemRefreshed;
        bool RaiseListChangedEvents { get; set; }
        void ForceRefreshData();
    }
}
