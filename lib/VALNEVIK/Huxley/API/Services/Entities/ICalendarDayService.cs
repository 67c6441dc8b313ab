using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The company's usual business days and the dates that differ from them.</summary>
    public interface ICalendarDayService : IBusinessObjectService<ICalendarDay>
    {
        IEnumerable<ICalendarDay> GetCalendarDaysByMonth(DateTime month);
        void UpdateDaysOff(IDictionary<DayOfWeek, bool> standardBusinessDays, IEnumerable<ICalendarDay> customisedDays);
    }
}
