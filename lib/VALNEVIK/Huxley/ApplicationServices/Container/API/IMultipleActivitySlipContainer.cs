using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A card's activity slips of a period, with the activities they can use, saved in one process.</summary>
    public interface IMultipleActivitySlipContainer : IObjectContainer
    {
        List<IActivitySlip> ActivitySlipSummary { get; set; }
        IEnumerable<IActivity> ActivityInfoList { get; }
    }
}
