/*
 * The levels callers can pass to Log and LogException.
 */
namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    public enum LogLevel
    {
        Error,
        Fatal
    }
}
