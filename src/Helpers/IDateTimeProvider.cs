/*
 * Returns the current date and time through an injectable interface.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IDateTimeProvider
    {
        DateTime GetCurrentDateTime();
    }
}
