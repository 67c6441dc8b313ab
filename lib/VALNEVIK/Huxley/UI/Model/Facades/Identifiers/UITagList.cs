/*
 * Shows tag entities as a bindable list of UITag facades. The list either starts empty or is
 * filled from the given tags through the base list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Identifiers
{
    public class UITagList : UIEntityList<UITag, ITag>
    {
        public UITagList()
        {
        }

        public UITagList(IEnumerable<ITag> tags) : base(tags)
        {
        }
    }
}
