/*
 * Carries the activity summaries to the activities list; the sequence is set once, at
 * construction, and cannot be replaced afterwards.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public class ActivityListContainer
    {
        public ActivityListContainer(IEnumerable<IActivitySummary> activities)
        {
            Activities = activities;
        }

        public IEnumerable<IActivitySummary> Activities { get; }
    }
}
