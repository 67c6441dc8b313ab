/*
 * Times a delegate and logs a message built from the elapsed milliseconds, in one variant that
 * returns the delegate's value and one that does not. With a null logger no stopwatch is created
 * and the message delegate is never called. The entry is written in a finally block, so it is
 * logged even when the action throws.
 */
using System;
using System.Diagnostics;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.Controller
{
  public static class LoggerExtensionMethods
  {
    public delegate string LogActionMessage(long millisecondsTaken);

    public static T LogAction<T>(this ILogger logger, Func<T> action, LogActionMessage message)
    {
      Stopwatch sw = null;
      if (logger != null)
      {
        sw = new Stopwatch();
        sw.Start();
      }

      try
      {
        return action();
      }
      finally
      {
        if (logger != null)
        {
          sw.Stop();
          logger.Information(message(sw.ElapsedMilliseconds));
        }
      }
    }

    public static void LogAction(this ILogger logger, Action action, LogActionMessage message)
    {
      Stopwatch sw = null;
      if (logger != null)
      {
        sw = new Stopwatch();
        sw.Start();
      }

      try
      {
        action();
      }
      finally
      {
        if (logger != null)
        {
          sw.Stop();
          logger.Information(message(sw.ElapsedMilliseconds));
        }
      }
    }
  }
}
