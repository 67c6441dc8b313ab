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
            return new TplAsyncCall(action);
        }

        private class TplAsyncCall : IAsyncCall<VoidType>
        {
            private readonly Action _action;

            public TplAsyncCall(Action action)
            {
                _action = action;
            }

            public event EventHandler Completed;
            public event EventHandler<AsyncCallFailure> Failed;

            /// <summary>Runs the work on the thread pool and reports its end through the starting thread's context.</summary>
            public void Start()
            {
                var context = SynchronizationContext.Current ?? new SynchronizationContext();
                Task.Run(_action).ContinueWith(task => context.Post(state =>
                {
                    if (task.IsFaulted)
                    {
                        Failed?.Invoke(this, new AsyncCallFailure(task.Exception.GetBaseException()));
                    }
                    else
                    {
                        Completed?.Invoke(this, EventArgs.Empty);
                    }
                }, null));
            }
        }
    }
}
