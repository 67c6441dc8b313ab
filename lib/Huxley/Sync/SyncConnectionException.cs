using System;

namespace Huxley.Sync
{
    /// <summary>The connection to the sync server broke off while changes were being applied.</summary>
    public class SyncConnectionException : Exception
    {
        public SyncConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
