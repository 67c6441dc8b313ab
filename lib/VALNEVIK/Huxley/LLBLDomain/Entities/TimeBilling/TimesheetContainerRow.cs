/*
 * Carries one row of a week's timesheet between the screen and the code that saves it, with no
 * logic of its own. Each day repeats the same triple of hours, stored entry id and changed flag,
 * and the row adds its own IsDirty and IsActivityNull flags.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling
{
    /// <summary>A line of a week's timesheet to save: what it is for, and each day's hours with the entry they were loaded from.</summary>
    public class TimesheetContainerRow
    {
        public IActivity Activity { get; set; }
        public int? CustomerId { get; set; }
        public int? JobId { get; set; }
        public int PayrollCategoryId { get; set; }
        public decimal? Day1 { get; set; }
        /// <summary>
        /// Null when the day has no stored entry; Day2Id to Day7Id follow the same pattern.
        /// </summary>
        public int? Day1Id { get; set; }
        /// <summary>
        /// Each day has its own dirty flag, separate from the row-level IsDirty.
        /// </summary>
        public bool IsDay1Dirty { get; set; }
        public decimal? Day2 { get; set; }
        public int? Day2Id { get; set; }
        public bool IsDay2Dirty { get; set; }
        public decimal? Day3 { get; set; }
        public int? Day3Id { get; set; }
        public bool IsDay3Dirty { get; set; }
        public decimal? Day4 { get; set; }
        public int? Day4Id { get; set; }
        public bool IsDay4Dirty { get; set; }
        public decimal? Day5 { get; set; }
        public int? Day5Id { get; set; }
        public bool IsDay5Dirty { get; set; }
        public decimal? Day6 { get; set; }
        public int? Day6Id { get; set; }
        public bool IsDay6Dirty { get; set; }
        public decimal? Day7 { get; set; }
        public int? Day7Id { get; set; }
        public bool IsDay7Dirty { get; set; }
        public bool IsActivityNull { get; set; }
        public bool IsDirty { get; set; }
        public string Notes { get; set; }
        public string StartStopDescription { get; set; }
    }
}
