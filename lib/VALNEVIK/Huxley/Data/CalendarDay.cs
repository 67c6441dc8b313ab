/*
 * Holds a calendar date with a working-day flag. An Id of zero marks the day as new.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CalendarDay : ICalendarDay
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public DateTime CalendarDate { get; set; }
        public bool IsWorkingDay { get; set; }
    }
}
