/*
 * Returns the current time as UTC behind an interface, so another implementation can be supplied
 * where a fixed time is needed.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IDateTimeProvider
    {
        DateTime GetCurrentDateTime();
    }

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime GetCurrentDateTime()
        {
            return DateTime.UtcNow;
        }
    }
}
