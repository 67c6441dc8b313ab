/*
 * Wraps the current time and sleeping, so callers can be given a fake clock.
 */
using System;

namespace VALNEVIK.Huxley.Utilities
{
    public interface ITime
    {
        DateTime NowForServices { get; }
        void Sleep(TimeSpan time);
    }
}
