using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>A failure of working with another program, such as the office suite's mail and contacts.</summary>
    public class HuxleyIntegrationException : Exception
    {
        public HuxleyIntegrationException(string message) : base(message)
        {
        }

        public HuxleyIntegrationException(ExceptionCodes code, Exception innerException, string message) : base(message, innerException)
        {
            Code = code;
        }

        public ExceptionCodes Code { get; }
    }
}
