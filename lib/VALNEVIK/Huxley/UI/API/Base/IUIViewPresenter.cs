using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Opens screens: each view type finds its controller, which is initialised and shown.</summary>
    public interface IUIViewPresenter
    {
        object ActiveCompanyFile { get; }
        void ShowUIView(UIViewType viewType, EntityInfo entityInfo);
        void ShowUIView(UIViewType viewType, EntityInfo entityInfo, BeginNotificationRefreshMethod refreshMethod);
        object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo);
        object ShowUIViewDialog(UIViewType viewType, EntityInfo entityInfo, object owner, BeginNotificationRefreshMethod refreshMethod);
    }
}
