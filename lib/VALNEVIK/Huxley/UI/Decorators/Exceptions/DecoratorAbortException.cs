using System;

namespace VALNEVIK.Huxley.UI.Decorators.Exceptions
{
    /// <summary>Raised when a check wrapped around a call stops it after telling the user why.</summary>
    public class DecoratorAbortException : Exception
    {
        public DecoratorAbortException(string message) : base(message)
        {
        }
    }
}
