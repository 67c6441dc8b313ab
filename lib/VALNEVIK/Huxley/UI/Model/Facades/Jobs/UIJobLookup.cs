/*
 * Exposes a job lookup's Id and IsActive read-only. Both are read from the wrapped IJobLookup on
 * every access, so the facade keeps no copy and raises no change notices.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobLookup : UIObject<IJobLookup>
    {
        public UIJobLookup()
        {
        }

        public UIJobLookup(IJobLookup lookup) : base(lookup)
        {
        }

        public int Id => BusinessObject.Id;

        public bool IsActive => BusinessObject.IsActive;
    }
}
