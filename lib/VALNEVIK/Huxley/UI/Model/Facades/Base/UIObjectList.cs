/*
 * Adds no behaviour to UIModelList. It only passes constructor arguments through and marks the
 * list with IUIObjectList, which UIEntityList builds on.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    public class UIObjectList<TUIEnt, TPubBusObj> : UIModelList<TUIEnt, TPubBusObj>, IUIObjectList<TUIEnt, TPubBusObj>
        where TUIEnt : class, IUIObject<TPubBusObj>
        where TPubBusObj : class
    {
        public UIObjectList()
        {
        }

        public UIObjectList(IEnumerable<TPubBusObj> items) : base(items)
        {
        }
    }
}
