/*
 * Implements ILogger by turning every call into one line of time, level, logger name and message,
 * written with Trace.WriteLine. The output goes wherever the trace listeners send it.
 */
using System;
using System.Diagnostics;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    /// <summary>Writes log lines, with their level and logger name, to the trace listeners.</summary>
    public class TraceLogger : ILogger
    {
        private readonly string _name;

        public TraceLogger(string name)
        {
            _name = name;
        }

        /// <summary>
        /// string.Format runs only when there are arguments, so a message with braces but no
        /// arguments is written as is. With arguments, unmatched braces throw FormatException.
        /// </summary>
        public void Information(string message, params object[] args) => Write("INFO", args.Length == 0 ? message : string.Format(message, args));

        public void Warning(string message, params object[] args) => Write("WARN", args.Length == 0 ? message : string.Format(message, args));

        public void Error(string message) => Write("ERROR", message);

        public void Debug(string message) => Write("DEBUG", message);

        /// <summary>
        /// The exception's ToString, which holds its type, message and stack trace, follows the
        /// message on a new line.
        /// </summary>
        public void ErrorException(string message, Exception exception) => Write("ERROR", message + Environment.NewLine + exception);
        public void Error(string message, Exception exception) => ErrorException(message, exception);

        public void InformationException(Exception exception) => Write("INFO", exception.ToString());
        public void WarningException(Exception exception) => Write("WARN", exception.ToString());
        public void WarningException(string message, Exception exception) => Write("WARN", message + Environment.NewLine + exception);
        public void ErrorException(Exception exception) => Write("ERROR", exception.ToString());

        /// <summary>
        /// The level name is upper-cased, so LogLevel.Fatal writes FATAL.
        /// </summary>
        public void LogException(LogLevel level, string message, Exception exception) => Write(level.ToString().ToUpperInvariant(), message + Environment.NewLine + exception);

        public void Log(LogLevel level, string message) => Write(level.ToString().ToUpperInvariant(), message);

        private void Write(string level, string message)
        {
            // Local time, to the second.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {_name}: {message}");
        }
    }
}
