/*
 * Wraps an activity lookup row and adds only whether the activity is active, read straight from
 * the wrapped record.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivityLookup : UIObject<IActivityLookup>
    {
        public UIActivityLookup()
        {
        }

        public UIActivityLookup(IActivityLookup lookup) : base(lookup)
        {
        }

        public bool IsActive => BusinessObject.IsActive;
    }
}
