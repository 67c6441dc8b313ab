namespace VALNEVIK.Huxley.API
{
    /// <summary>A failure of the online licence and payment services.</summary>
    public class HuxleyMPoweredServicesException : HuxleyApplicationException
    {
        public HuxleyMPoweredServicesException(ExceptionCodes code) : base(code)
        {
        }

        public ExceptionCodes ExceptionCode => Code;
    }
}
