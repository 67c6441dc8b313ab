/*
 * A typed UI model list that adds no members of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.UI.API.Base
{
    public interface IUIObjectList<TUIEnt, TPubBusObj> : IUIModelList<TUIEnt, TPubBusObj>
    {
    }
}
