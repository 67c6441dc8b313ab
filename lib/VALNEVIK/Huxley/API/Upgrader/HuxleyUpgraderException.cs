using System;

namespace VALNEVIK.Huxley.API.Upgrader
{
    /// <summary>Upgrading an older-format company file failed; the code says at which step.</summary>
    public class HuxleyUpgraderException : HuxleyApplicationException
    {
        public HuxleyUpgraderException(ExceptionCodes code, Exception innerException) : base(code, innerException)
        {
        }

        public HuxleyUpgraderException(ExceptionCodes code, string message) : base(code, message)
        {
        }
    }
}
