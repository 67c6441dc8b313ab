using System;

namespace VALNEVIK.Huxley.Utilities.Async
{
    public interface IAsyncCallFactory
    {
        IAsyncCall<VoidType> Create(Action action);
        /// <summary>Work that can be cancelled through the source; its end is reported through the scheduler.</summary>
        IAsyncCall<VoidType> Create(Action<System.Threading.CancellationToken> action, System.Threading.CancellationTokenSource cancellation, System.Threading.Tasks.TaskScheduler scheduler);
    }
}
