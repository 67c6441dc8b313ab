namespace VALNEVIK.Huxley.API
{
    /// <summary>Raised when the online invoice service fails or cannot be reached.</summary>
    public class HuxleyPopeyeServiceException : HuxleyApplicationException
    {
        public HuxleyPopeyeServiceException(ExceptionCodes code) : base(code)
        {
        }
    }
}
