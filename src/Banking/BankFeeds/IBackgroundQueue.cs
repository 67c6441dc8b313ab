/*
 * Queues an action together with a company file cancellation token and returns whether it was
 * queued.
 */
using System;
using System.Threading;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public interface IBackgroundQueue
    {
        bool QueueTask(Action action, CancellationToken companyFileCancellationToken);
    }
}
