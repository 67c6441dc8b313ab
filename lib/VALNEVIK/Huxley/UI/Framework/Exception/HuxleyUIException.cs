/*
 * Exception that carries a UIExceptionCode. Its constructors chain, so every path sets both Code
 * and a message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Framework.Exception
{
    /// <summary>An error of the UI layer, known by its code.</summary>
    public class HuxleyUIException : System.Exception
    {
        public HuxleyUIException()
            : this(UIExceptionCode.Unknown)
        {
        }

        /// <summary>
        /// The message defaults to the code's enum name, so code Unknown gives the message
        /// "Unknown".
        /// </summary>
        public HuxleyUIException(UIExceptionCode code)
            : this(code, code.ToString())
        {
        }

        /// <summary>
        /// innerException is optional and is passed to the base exception.
        /// </summary>
        public HuxleyUIException(UIExceptionCode code, string message, System.Exception innerException = null)
            : base(message, innerException)
        {
            Code = code;
        }

        public UIExceptionCode Code { get; }
    }
}
