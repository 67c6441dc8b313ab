namespace VALNEVIK.Huxley.API.ApplicationServices.Popeye
{
    /// <summary>The links of an invoice's online copy.</summary>
    public interface IOnlineInvoiceCopyLink
    {
        string ViewInvoiceLink { get; }
        string PayNowLink { get; }
        bool HasPaymentDetails { get; }
    }
}
