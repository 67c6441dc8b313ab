/*
 * Event arguments that carry a progress percentage, fixed at construction; no range is enforced.
 */
using System;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities
{
    public class PercentCompleteEventArgs : EventArgs
    {
        public PercentCompleteEventArgs(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        public int PercentComplete { get; }
    }
}
