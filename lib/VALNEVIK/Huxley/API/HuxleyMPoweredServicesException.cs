using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when the online payroll and super services fail or cannot be reached.</summary>
    public class HuxleyMPoweredServicesException : HuxleyApplicationException
    {
        public HuxleyMPoweredServicesException(ExceptionCodes exceptionCode) : base(exceptionCode)
        {
        }

        public ExceptionCodes ExceptionCode => Code;
    }
}
