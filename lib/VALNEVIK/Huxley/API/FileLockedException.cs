using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when the company file is locked by another user or program for a while.</summary>
    public class FileLockedException : Exception
    {
        public FileLockedException(string message) : base(message)
        {
        }
    }
}
