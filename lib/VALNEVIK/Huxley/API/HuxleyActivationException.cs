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

        public ExceptionCodes ExceptionCode { get; }

        /// <summary>Values the refusal names, such as the region a serial number belongs to.</summary>
        public object[] ExceptionCodeParameters { get; set; } = new object[0];
    }
}
