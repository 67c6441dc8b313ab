/*
 * Reads, deletes and stores dated notes in the company file's CalendarEvent table; each change
 * method works through the whole batch and then calls _database.Save once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CalendarEventService : ICalendarEventService
    {
        private readonly CompanyFileDatabase _database;

        public CalendarEventService(CompanyFileDatabase database)
        {
            _database = database;
        }

        private IList<CalendarEvent> Records => _database.Table<CalendarEvent>();

        public IEnumerable<ICalendarEvent> GetCalendarEventsByMonth(DateTime month)
        {
            // Only the year and month of the argument matter; its day and time are ignored.
            return Records.Where(e => e.EventDate.Year == month.Year && e.EventDate.Month == month.Month).Select(_database.Copy).ToList();
        }

        public void DeleteItems(IList<int> ids)
        {
            // Matches are copied to a list before removal so the table is not changed while it is
            // being enumerated; ids with no note are ignored.
            foreach (var record in Records.Where(e => ids.Contains(e.Id)).ToList())
            {
                Records.Remove(record);
            }
            _database.Save();
        }

        /// <summary>Stores each note over the one of the same id, or as a new note.</summary>
        public void UpdateCalendarEvents(IEnumerable<ICalendarEvent> calendarEvents)
        {
            foreach (var calendarEvent in calendarEvents)
            {
                // A note marked IsNew is always added under a fresh id even if its Id matches a
                // stored note; in either case only the date part of EventDate is kept.
                var stored = Records.FirstOrDefault(e => e.Id == calendarEvent.Id && !calendarEvent.IsNew);
                if (stored == null)
                {
                    Records.Add(new CalendarEvent { Id = _database.NextId<CalendarEvent>(), EventDate = calendarEvent.EventDate.Date, Description = calendarEvent.Description });
                }
                else
                {
                    stored.EventDate = calendarEvent.EventDate.Date;
                    stored.Description = calendarEvent.Description;
                }
            }
            _database.Save();
        }
    }
}
