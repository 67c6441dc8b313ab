/*
 * Logs at information, warning, debug and error levels, with or without an exception. Only
 * Information and Warning take format arguments, and a LogLevel picks the level for Log and
 * LogException.
 */
using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public interface ILogger
    {
        void Information(string message, params object[] args);
        void Warning(string message, params object[] args);
        void Debug(string message);
        void Error(string message);
        void ErrorException(string message, Exception exception);
        void Error(string message, Exception exception);
        void InformationException(Exception exception);
        void WarningException(Exception exception);
        void WarningException(string message, Exception exception);
        void ErrorException(Exception exception);
        void LogException(LogLevel level, string message, Exception exception);
        void Log(LogLevel level, string message);
    }
}
