using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when activating or confirming a company file fails.</summary>
    public class HuxleyActivationException : Exception
    {
        public HuxleyActivationException(ExceptionCodes exceptionCode, Exception innerException = null)
            : base(exceptionCode.ToString(), innerException)
        {
            ExceptionCode = exceptionCode;
        }

        public HuxleyActivationException(ExceptionCodes exceptionCode, params object[] exceptionCodeParameters)
            : this(exceptionCode)
        {
            ExceptionCodeParameters = exceptionCodeParameters;
        }

        /// <summary>Values the message about the failure names, such as the region a serial number belongs to.</summary>
        public object[] ExceptionCodeParameters { get; } = new object[0];

        public ExceptionCodes ExceptionCode { get; }
    }
}
