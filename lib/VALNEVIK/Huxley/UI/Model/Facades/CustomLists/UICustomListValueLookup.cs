/*
 * Read-only wrapper over a custom list value lookup row, exposing only its name, read from the row
 * on each access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomLists
{
    public class UICustomListValueLookup : UIObject<ICustomListValueLookup>
    {
        public UICustomListValueLookup()
        {
        }

        public UICustomListValueLookup(ICustomListValueLookup lookup) : base(lookup)
        {
        }

        public string Name => BusinessObject.Name;
    }
}
