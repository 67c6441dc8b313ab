using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A note on a date of the business calendar.</summary>
    public interface ICalendarEvent : IBusinessObject
    {
        DateTime EventDate { get; set; }
        string Description { get; set; }
    }
}
