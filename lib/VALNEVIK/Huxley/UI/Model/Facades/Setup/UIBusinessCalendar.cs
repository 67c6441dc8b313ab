using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>
    /// The business calendar: which days of the week are usually days off, the dates chosen as
    /// days off, and notes on dates. What is set while Initialising is the stored state; changes
    /// after it are what a save writes.
    /// </summary>
    public class UIBusinessCalendar : UIEntity<ICalendarDay>
    {
        private readonly bool[] _daysOff = new bool[7];
        private readonly bool[] _storedDaysOff = new bool[7];

        public UIBusinessCalendar() : base(new Data.CalendarDay())
        {
        }

        public UIBusinessCalendar(ICalendarDay day) : base(day)
        {
        }

        public bool Initialising { get; set; }

        public List<DateTime> DatesSelected { get; } = new List<DateTime>();

        public BindingList<UICalendarEvent> CalendarEvents { get; } = new BindingList<UICalendarEvent>();

        public bool DefaultSunday { get { return _daysOff[0]; } set { SetDayOff(DayOfWeek.Sunday, value); } }
        public bool DefaultMonday { get { return _daysOff[1]; } set { SetDayOff(DayOfWeek.Monday, value); } }
        public bool DefaultTuesday { get { return _daysOff[2]; } set { SetDayOff(DayOfWeek.Tuesday, value); } }
        public bool DefaultWednesday { get { return _daysOff[3]; } set { SetDayOff(DayOfWeek.Wednesday, value); } }
        public bool DefaultThursday { get { return _daysOff[4]; } set { SetDayOff(DayOfWeek.Thursday, value); } }
        public bool DefaultFriday { get { return _daysOff[5]; } set { SetDayOff(DayOfWeek.Friday, value); } }
        public bool DefaultSaturday { get { return _daysOff[6]; } set { SetDayOff(DayOfWeek.Saturday, value); } }

        public void InsertCalendarEvents(IEnumerable<ICalendarEvent> calendarEvents)
        {
            foreach (var calendarEvent in calendarEvents)
            {
                CalendarEvents.Add(new UICalendarEvent(calendarEvent));
            }
        }

        /// <summary>Stored notes whose text was cleared: these are deleted.</summary>
        public IEnumerable<ICalendarEvent> GetChangedToEmptyCalendarEvents()
        {
            return CalendarEvents.Where(e => !e.BusinessObject.IsNew && string.IsNullOrWhiteSpace(e.Description)).Select(e => e.BusinessObject).ToList();
        }

        /// <summary>New notes with text and stored notes whose text changed.</summary>
        public IEnumerable<ICalendarEvent> GetChangedCalendarEvents()
        {
            return CalendarEvents.Where(e => !string.IsNullOrWhiteSpace(e.Description) && (e.BusinessObject.IsNew || e.Description != e.OriginalDescription))
                .Select(e => e.BusinessObject).ToList();
        }

        /// <summary>The days of the week whose setting changed, each with whether it is now a business day.</summary>
        public IDictionary<DayOfWeek, bool> GetChangedStandardDays()
        {
            return Enumerable.Range(0, 7).Where(d => _daysOff[d] != _storedDaysOff[d]).ToDictionary(d => (DayOfWeek)d, d => !_daysOff[d]);
        }

        /// <summary>The dates chosen as days off.</summary>
        public IEnumerable<ICalendarDay> GetCustomisedWorkingDays()
        {
            return DatesSelected.Distinct().Select(d => (ICalendarDay)new Data.CalendarDay { CalendarDate = d, IsWorkingDay = false }).ToList();
        }

        private void SetDayOff(DayOfWeek day, bool dayOff)
        {
            _daysOff[(int)day] = dayOff;
            if (Initialising)
            {
                _storedDaysOff[(int)day] = dayOff;
                return;
            }
            OnPropertyChanged("Default" + day);
        }
    }
}
