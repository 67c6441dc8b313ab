/*
 * A controller over a list of models. DataList holds the list and IsDataListLoaded reports whether
 * it is loaded; the ResetData overloads and InvokeInjectDataList replace or repopulate it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IControllerObjects<TUIEntList, TUIEnt> : IController
    {
        TUIEntList DataList { get; }
        bool IsDataListLoaded { get; }
        IUIModelList GetDataList();
        void InvokeInjectDataList(IUIModelList dataList);
        void ResetData();
        void ResetData(bool repopulateOnly);
        void InvokeBackgroundResetData();
    }
}
