/*
 * The real ITime: the time from DateUtility.NowForServices and a blocking Thread.Sleep.
 */
using System;
using System.Threading;

namespace VALNEVIK.Huxley.Utilities
{
    public class Time : ITime
    {
        public DateTime NowForServices => DateUtility.NowForServices();

        public void Sleep(TimeSpan time)
        {
            Thread.Sleep(time);
        }
    }
}
