/*
 * Wraps a lower-level exception with a message and, unlike the application exception, carries no
 * code.
 */
using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>The company file's database failed.</summary>
    public class HuxleySqlCeException : Exception
    {
        public HuxleySqlCeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
