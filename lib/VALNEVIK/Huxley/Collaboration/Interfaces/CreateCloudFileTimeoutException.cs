using System;

namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>Raised when the online service takes too long to finish making a company file.</summary>
    public class CreateCloudFileTimeoutException : TimeoutException
    {
        public CreateCloudFileTimeoutException(string message) : base(message)
        {
        }
    }
}
