using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>A company file or server of a version this program cannot work with.</summary>
    public class HuxleyVersionException : Exception
    {
        public HuxleyVersionException(string message) : base(message)
        {
        }
    }
}
