/*
 * Takes activity slips and activities at construction and stores the references as given, without
 * copying them.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class MultipleActivitySlipContainer : IMultipleActivitySlipContainer
    {
        public MultipleActivitySlipContainer(List<IActivitySlip> activitySlips, IEnumerable<IActivity> activities)
        {
            ActivitySlipSummary = activitySlips;
            ActivityInfoList = activities;
        }

        public List<IActivitySlip> ActivitySlipSummary { get; set; }
        /// <summary>
        /// This property has no setter, so only the constructor assigns it, while the slip list can
        /// still be replaced.
        /// </summary>
        public IEnumerable<IActivity> ActivityInfoList { get; }
    }
}
