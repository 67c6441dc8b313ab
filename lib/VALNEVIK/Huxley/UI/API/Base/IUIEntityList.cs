using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>A list whose items are validated and whose changes reach the controller.</summary>
    public interface IUIEntityList : IUIModelList, IUIPropertyChanged
    {
        void SetValidator(IValidator validator);
    }

    public interface IUIEntityList<TUIEnt, TPubBusObj> : IUIObjectList<TUIEnt, TPubBusObj>, IUIEntityList
    {
    }
}
