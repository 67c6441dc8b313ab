/*
 * Typed list of custom list wrappers with no behaviour beyond its base; the second constructor
 * hands the given list entities to the base list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomListList : UIEntityList<UICustomList, ICustomList>
    {
        public UICustomListList()
        {
        }

        public UICustomListList(IEnumerable<ICustomList> lists) : base(lists)
        {
        }
    }
}
