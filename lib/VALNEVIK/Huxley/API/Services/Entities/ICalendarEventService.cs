/*
 * Lists calendar events for a month given as a DateTime, deletes events by a list of ids, and
 * writes back changed events in bulk.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The notes on the business calendar's dates.</summary>
    public interface ICalendarEventService : IServiceBase
    {
        IEnumerable<ICalendarEvent> GetCalendarEventsByMonth(DateTime month);
        void DeleteItems(IList<int> ids);
        void UpdateCalendarEvents(IEnumerable<ICalendarEvent> calendarEvents);
    }
}
