using System;

namespace VALNEVIK.Huxley.Utilities.Async
{
    /// <summary>Why a background call failed; a handler that deals with it sets Handled.</summary>
    public class AsyncCallFailure : EventArgs
    {
        public AsyncCallFailure(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }
}
