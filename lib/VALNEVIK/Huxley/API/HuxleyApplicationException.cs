using System;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyApplicationException : Exception
    {
        public HuxleyApplicationException(ExceptionCodes code) : base(code.ToString())
        {
            Code = code;
        }

        public HuxleyApplicationException(ExceptionCodes code, string message) : base(message)
        {
            Code = code;
        }

        public ExceptionCodes Code { get; }

        public ExceptionCodes ExceptionCode => Code;
    }
}
