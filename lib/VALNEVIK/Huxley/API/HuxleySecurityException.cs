using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when a sign-in or an access to the company file is refused.</summary>
    public class HuxleySecurityException : Exception
    {
        public HuxleySecurityException(ExceptionCodes exceptionCode) : base(exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }

        public HuxleySecurityException(ExceptionCodes exceptionCode, Exception innerException) : base(exceptionCode.ToString(), innerException)
        {
            ExceptionCode = exceptionCode;
        }

        public ExceptionCodes ExceptionCode { get; }
    }
}
