/*
 * Presents a job summary read-only, reading the wrapped IJobSummary on every access. JobNumber
 * comes from its Identifier and JobName from its Name. Nothing here raises change notices.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobSummary : UIObject<IJobSummary>
    {
        public UIJobSummary()
        {
        }

        public UIJobSummary(IJobSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string JobNumber => BusinessObject.Identifier;
        public string JobName => BusinessObject.Name;
        public bool IsActive => BusinessObject.IsActive;
    }
}
