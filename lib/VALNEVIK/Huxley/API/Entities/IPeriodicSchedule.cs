using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>When a recurring transaction falls due and how often it has been recorded.</summary>
    public interface IPeriodicSchedule : IAggregateRoot, ISchedule
    {
        ScheduleFrequency Frequency { get; set; }
        DateTime NextDueDate { get; set; }
        DateTime? LastPosted { get; set; }
        int? RemainingTimes { get; set; }
        DateTime? EndDate { get; set; }
        bool IsAutomaticallyRecorded { get; set; }
        DateTime? RemindOn { get; set; }
    }
}
