using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A date that is a business day or a day off against the company's usual week.</summary>
    public interface ICalendarDay : IAggregateRoot
    {
        DateTime CalendarDate { get; set; }
        bool IsWorkingDay { get; set; }
    }
}
