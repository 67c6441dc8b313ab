/*
 * Holds a dated event description. IsNew is true while the Id is still zero.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class CalendarEvent : ICalendarEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public DateTime EventDate { get; set; }
        public string Description { get; set; }
    }
}
