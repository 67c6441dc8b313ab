/*
 * Read-only facade over a category lookup entry that adds only its active flag, read from the
 * lookup on every access.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Category
{
    public class UICategoryLookup : UIObject<ICategoryLookup>
    {
        public UICategoryLookup()
        {
        }

        public UICategoryLookup(ICategoryLookup lookup) : base(lookup)
        {
        }

        public bool IsActive => BusinessObject.IsActive;
    }
}
