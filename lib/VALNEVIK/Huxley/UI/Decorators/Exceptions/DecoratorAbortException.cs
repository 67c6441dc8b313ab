using System;

namespace VALNEVIK.Huxley.UI.Decorators.Exceptions
{
    /// <summary>Raised when a check wrapped around a call stops it after telling the user why.</summary>
    public class DecoratorAbortException : Exception
    {
        public DecoratorAbortException(string message) : base(message)
        {
        }

        public DecoratorAbortException(string message, Exception innerDecoratorAbortException) : base(message, innerDecoratorAbortException)
        {
        }

        /// <summary>The failure that made the check stop the call.</summary>
        public Exception InnerDecoratorAbortException => InnerException;
    }
}
