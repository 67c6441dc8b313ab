/*
 * Carries the activity log rows to the log screen; the sequence is fixed when the container is
 * built and is exposed read-only.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class ActivityLogContainer
    {
        public ActivityLogContainer(IEnumerable<IActivityLogSummary> activityLogSummary)
        {
            ActivityLogSummary = activityLogSummary;
        }

        public IEnumerable<IActivityLogSummary> ActivityLogSummary { get; }
    }
}
