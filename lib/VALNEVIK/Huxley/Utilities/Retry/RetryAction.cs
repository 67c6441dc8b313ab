using System;
using System.Threading;

namespace VALNEVIK.Huxley.Utilities.Retry
{
    /// <summary>Runs an action, trying again after a pause when it throws, up to the number of retries.</summary>
    public class RetryAction
    {
        private readonly int _retries;
        private readonly int _delayMilliseconds;

        public RetryAction(int retries, int delayMilliseconds)
        {
            _retries = retries;
            _delayMilliseconds = delayMilliseconds;
        }

        public void Execute(Action action)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception) when (attempt < _retries)
                {
                    Thread.Sleep(_delayMilliseconds);
                }
            }
        }
    }
}
