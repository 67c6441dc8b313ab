/*
 * Carries an ExceptionCodes value, so callers can branch on the code rather than the message text.
 */
using System;

namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when stored data refuses a change.</summary>
    public class HuxleyDataException : Exception
    {
        /// <summary>
        /// The message is just the code's enum name, with no further detail.
        /// </summary>
        public HuxleyDataException(ExceptionCodes exceptionCode) : base(exceptionCode.ToString())
        {
            ExceptionCode = exceptionCode;
        }

        public ExceptionCodes ExceptionCode { get; }
    }
}
