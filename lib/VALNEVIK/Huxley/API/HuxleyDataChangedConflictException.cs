using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>The data was changed by someone else since it was read.</summary>
    public class HuxleyDataChangedConflictException : Exception
    {
        public HuxleyDataChangedConflictException(string message) : base(message)
        {
        }
    }
}
