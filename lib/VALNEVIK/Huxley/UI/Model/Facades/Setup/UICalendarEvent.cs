/*
 * Wraps a calendar event for editing its date and description, with each set writing into the
 * wrapped event and notifying.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>A note on a date of the business calendar, as shown and edited.</summary>
    public class UICalendarEvent : UIObject<ICalendarEvent>
    {
        /// <summary>
        /// A new event starts from a fresh CalendarEvent, and OriginalDescription stays null
        /// because only the other constructor sets it.
        /// </summary>
        public UICalendarEvent() : base(new Data.CalendarEvent())
        {
        }

        public UICalendarEvent(ICalendarEvent calendarEvent) : base(calendarEvent)
        {
            // Captured once and get-only, so later edits to Description leave it unchanged and the
            // two can be compared.
            OriginalDescription = calendarEvent.Description;
        }

        public string OriginalDescription { get; }

        public DateTime EventDate
        {
            get { return BusinessObject.EventDate; }
            set
            {
                BusinessObject.EventDate = value;
                OnPropertyChanged(nameof(EventDate));
            }
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
