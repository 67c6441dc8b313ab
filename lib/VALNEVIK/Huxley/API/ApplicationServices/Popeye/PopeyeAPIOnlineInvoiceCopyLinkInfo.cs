using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.ApplicationServices.Popeye
{
    /// <summary>Which invoice's online copy is asked for, and the form it is shown in: a named form, or the company's default of a kind.</summary>
    public class PopeyeAPIOnlineInvoiceCopyLinkInfo
    {
        public int InvoiceNumber { get; set; }
        public string FormName { get; set; }
        public CompanyDefaultFormType DefaultFormType { get; set; }
    }
}
