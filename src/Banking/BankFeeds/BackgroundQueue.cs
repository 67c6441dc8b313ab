/*
 * Runs queued actions on the default task scheduler through a fixed array of task slots sized by
 * the constructor. An action goes into the slot at the current index. An empty slot gets a newly
 * started task, while a filled slot gets the action chained as a continuation, so actions in one
 * slot run one after another. A shared lock guards reading and replacing the slot.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public class BackgroundQueue : IBackgroundQueue
    {
        private readonly Task[] _tasks;
        private readonly object _key = new object();

        public BackgroundQueue(int taskLibraryMaxCounter)
        {
            _tasks = new Task[taskLibraryMaxCounter];
            _taskLibraryMaxCounter = taskLibraryMaxCounter;
        }

        private int _taskIndexCounter;
        private readonly int _taskLibraryMaxCounter;

        public int TaskQueueSize
        {
            get
            {
                if (_tasks != null)
                {
                    return _tasks.Length;
                }
                return 0;
            }
        }

        public bool QueueTask(Action action, CancellationToken companyFileCancellationToken)
        {
            if (_taskIndexCounter >= _taskLibraryMaxCounter)
            {
                _taskIndexCounter = 0;
            }

            QueueTaskPool(action, companyFileCancellationToken);
            return true;
        }

        private void QueueTaskPool(Action action, CancellationToken companyFileCancellationToken)
        {
            lock (_key)
            {
                if (_tasks[_taskIndexCounter] == null)
                {
                    _tasks[_taskIndexCounter] = new Task(() => { PerformAction(action); });
                    _tasks[_taskIndexCounter].Start(TaskScheduler.Default);
                }
                else
                {
                    // A continuation with no options runs whether the earlier task finished,
                    // faulted or was cancelled. The token can cancel only this continuation before
                    // it starts, and the first task placed in a slot ignores it.
                    _tasks[_taskIndexCounter] = _tasks[_taskIndexCounter].ContinueWith(t => PerformAction(action),
                        companyFileCancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.Default);
                }
            }
        }

        private void PerformAction(Action action)
        {
            action();
        }
    }
}
