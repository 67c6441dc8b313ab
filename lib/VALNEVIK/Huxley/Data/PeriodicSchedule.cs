/*
 * A named recurring schedule with its frequency, next due date and last posting, optional
 * RemainingTimes and EndDate limits, an automatic-recording flag and an optional reminder date.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PeriodicSchedule : ISubPeriodicSchedule
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Name { get; set; }
        public ScheduleFrequency Frequency { get; set; }
        public DateTime NextDueDate { get; set; }
        public DateTime? LastPosted { get; set; }
        public int? RemainingTimes { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsAutomaticallyRecorded { get; set; }
        public DateTime? RemindOn { get; set; }
    }
}
