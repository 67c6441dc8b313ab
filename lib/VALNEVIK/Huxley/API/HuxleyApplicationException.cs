/*
 * An exception carrying an ExceptionCodes value next to its message; the constructors given only a
 * code use the code's name as the message.
 */
using System;

namespace VALNEVIK.Huxley.API
{
    public class HuxleyApplicationException : Exception
    {
        public HuxleyApplicationException(ExceptionCodes code) : base(code.ToString())
        {
            Code = code;
        }

        /// <summary>
        /// Sets no code, so Code keeps the enum's default value, whereas the
        /// message-and-inner-exception constructor sets Unknown explicitly.
        /// </summary>
        public HuxleyApplicationException(string message) : base(message)
        {
        }

        public HuxleyApplicationException(ExceptionCodes code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>The message is a format whose placeholders the arguments fill.</summary>
        public HuxleyApplicationException(ExceptionCodes code, string message, object[] args) : base(args.Length == 0 ? message : string.Format(message, args))
        {
            Code = code;
        }

        public HuxleyApplicationException(ExceptionCodes code, Exception innerException) : base(code.ToString(), innerException)
        {
            Code = code;
        }

        public HuxleyApplicationException(string message, Exception innerException) : base(message, innerException)
        {
            Code = ExceptionCodes.Unknown;
        }

        public ExceptionCodes Code { get; }

        /// <summary>
        /// Reads the same value as Code.
        /// </summary>
        public ExceptionCodes ExceptionCode => Code;
    }
}
