using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when a company file or server belongs to a different version of the program.</summary>
    public class HuxleyVersionException : Exception
    {
        public HuxleyVersionException(string message) : base(message)
        {
        }
    }
}
