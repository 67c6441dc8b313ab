using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when the user's sign-in to the company file has ended after a time without use.</summary>
    public class HuxleySessionTimeoutException : Exception
    {
        public HuxleySessionTimeoutException(string message) : base(message)
        {
        }
    }
}
