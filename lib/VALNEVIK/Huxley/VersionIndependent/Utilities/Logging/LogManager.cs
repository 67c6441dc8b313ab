using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Logging
{
    /// <summary>Hands out loggers named after the class that asks.</summary>
    public static class LogManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            return new TraceLogger(new StackFrame(1, false).GetMethod().DeclaringType?.FullName);
        }
    }
}
