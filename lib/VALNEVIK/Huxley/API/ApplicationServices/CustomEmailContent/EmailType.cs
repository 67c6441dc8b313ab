namespace VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent
{
    /// <summary>The kind of sale an e-mail is written for.</summary>
    public enum EmailType
    {
        Invoice,
        SaleOrder,
        SaleQuote
    }
}
