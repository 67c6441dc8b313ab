using System;

namespace VALNEVIK.Huxley.Utilities.Async
{
    /// <summary>Work run off the screen's thread; its end is reported back on the thread that started it.</summary>
    public interface IAsyncCall<T>
    {
        event EventHandler Completed;
        event EventHandler<AsyncCallFailure> Failed;
        event EventHandler Cancelled;
        void Start();
    }
}
