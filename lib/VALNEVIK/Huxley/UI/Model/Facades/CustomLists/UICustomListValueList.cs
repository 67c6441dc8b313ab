/*
 * Typed list of custom list value wrappers that adds nothing to its base.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomListValueList : UIEntityList<UICustomListValue, ICustomListValue>
    {
    }
}
