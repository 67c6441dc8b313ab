/*
 * Adapts the update services' exception logger interface by writing each message and exception as
 * a warning through the current class logger.
 */
using System;
using AccountRight.UpdateServices;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Update
{
    public class ExceptionLogger : IExceptionLogger
    {
        public void LogWarning(string message, Exception exception)
        {
            LogManager.GetCurrentClassLogger().WarningException(message, exception);
        }
    }
}
