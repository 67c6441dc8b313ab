using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The usual business days are kept in the settings record; each date that differs is a stored day.</summary>
    public class CalendarDayService : StoreService<ICalendarDay, CalendarDay>, ICalendarDayService
    {
        public CalendarDayService(CompanyFileDatabase database) : base(database)
        {
        }

        public IEnumerable<ICalendarDay> GetCalendarDaysByMonth(DateTime month)
        {
            return Records.Where(d => d.CalendarDate.Year == month.Year && d.CalendarDate.Month == month.Month).Select(Database.Copy).ToList();
        }

        /// <summary>Sets the usual business days given, and makes the customised dates the only stored ones.</summary>
        public void UpdateDaysOff(IDictionary<DayOfWeek, bool> standardBusinessDays, IEnumerable<ICalendarDay> customisedDays)
        {
            var settings = Database.Single<CompanySettings>();
            foreach (var day in standardBusinessDays)
            {
                settings.BusinessDays[(int)day.Key] = day.Value;
            }
            Records.Clear();
            foreach (var day in customisedDays)
            {
                Records.Add(new CalendarDay { Id = Database.NextId<CalendarDay>(), CalendarDate = day.CalendarDate.Date, IsWorkingDay = day.IsWorkingDay });
            }
            Database.Save();
        }
    }
}
