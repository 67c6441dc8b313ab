/*
 * Receives warnings, each with a message and the exception behind it.
 */
using System;

namespace AccountRight.UpdateServices
{
    public interface IExceptionLogger
    {
        void LogWarning(string message, Exception exception);
    }
}
