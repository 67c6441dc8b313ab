namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when a service refuses or cannot do what was asked.</summary>
    public class HuxleyServiceException : HuxleyApplicationException
    {
        public HuxleyServiceException(ExceptionCodes code) : base(code)
        {
        }

        public HuxleyServiceException(ExceptionCodes code, string message) : base(code, message)
        {
        }
    }
}
