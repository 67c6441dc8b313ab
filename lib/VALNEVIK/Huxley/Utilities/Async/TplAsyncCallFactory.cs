/*
 * Wraps an action as a call that runs on the thread pool when Start is called. Afterwards it
 * raises exactly one of Completed, Failed or Cancelled, on the given scheduler or else on the
 * starting thread's context. Attach handlers before Start, because the report can arrive as soon
 * as the work ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VALNEVIK.Huxley.Utilities.Async
{
    /// <summary>Background calls run as tasks.</summary>
    public class TplAsyncCallFactory : IAsyncCallFactory
    {
        public IAsyncCall<VoidType> Create(Action action)
        {
            return new TplAsyncCall(action, CancellationToken.None, null);
        }

        public IAsyncCall<VoidType> Create(Action<CancellationToken> action, CancellationTokenSource cancellation, TaskScheduler scheduler)
        {
            // The same token goes to both the action and Task.Run, so cancelling before the work
            // starts skips it, and the call is still reported as cancelled.
            return new TplAsyncCall(() => action(cancellation.Token), cancellation.Token, scheduler);
        }

        private class TplAsyncCall : IAsyncCall<VoidType>
        {
            private readonly Action _action;
            private readonly CancellationToken _cancellation;
            private readonly TaskScheduler _scheduler;

            public TplAsyncCall(Action action, CancellationToken cancellation, TaskScheduler scheduler)
            {
                _action = action;
                _cancellation = cancellation;
                _scheduler = scheduler;
            }

            public event EventHandler Completed;
            public event EventHandler<AsyncCallFailure> Failed;
            public event EventHandler Cancelled;

            /// <summary>
            /// Runs the work on the thread pool and reports its end through the scheduler given, else
            /// through the starting thread's context. Work that stopped on a cancellation is reported cancelled.
            /// </summary>
            public void Start()
            {
                var task = Task.Run(_action, _cancellation);
                if (_scheduler != null)
                {
                    // The continuation gets CancellationToken.None so that it runs however the
                    // task ended, cancelled tasks included.
                    task.ContinueWith(Report, CancellationToken.None, TaskContinuationOptions.None, _scheduler);
                    return;
                }
                // With no context, as on a pool thread, a plain SynchronizationContext posts the
                // report to the thread pool.
                var context = SynchronizationContext.Current ?? new SynchronizationContext();
                task.ContinueWith(t => context.Post(state => Report(t), null));
            }

            private void Report(Task task)
            {
                // An OperationCanceledException thrown for another token faults the task instead
                // of cancelling it, so the base exception is checked too. Exception is null on a
                // cancelled task.
                if (task.IsCanceled || task.Exception?.GetBaseException() is OperationCanceledException)
                {
                    Cancelled?.Invoke(this, EventArgs.Empty);
                }
                else if (task.IsFaulted)
                {
                    Failed?.Invoke(this, new AsyncCallFailure(task.Exception.GetBaseException()));
                }
                else
                {
                    Completed?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
