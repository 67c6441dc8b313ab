namespace VALNEVIK.Huxley.API
{
    /// <summary>A failure of an online service: e-mail, SMS, notifications or online invoices.</summary>
    public class HuxleyLiveServicesException : HuxleyApplicationException
    {
        public HuxleyLiveServicesException(ExceptionCodes code) : base(code)
        {
        }
    }
}
