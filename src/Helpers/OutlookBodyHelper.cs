/*
 * Renders invoice emails for Outlook by overriding the base rendering step. It fills the
 * InvoiceEmailTemplate resource with the company name, links and button text, then appends the
 * user's own body text converted to safe HTML.
 */
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Resources;
using System.Text.RegularExpressions;
using System.Web;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class OutlookBodyHelper : EmailBodyHelper
    {
        private const string BUTTON_TEXT_PAY_NOW = "Pay now";
        private const string BUTTON_TEXT_VIEW_INVOICE = "View invoice";

        public OutlookBodyHelper(IUIContext context) : base(context)
        {
        }

        private string GenerateHTMLTemplateParameter(string name)
        {
            // For example, "company_name" becomes "*|company_name|*", the marker form the
            // template's placeholders are replaced by.
            return "*|" + name + "|*";
        }

        protected override string PrepareHTMLInvoiceBody(EmailContentParam emailContentParam)
        {
            // There is a single action button: "Pay now" linked to PayUrl when payment is allowed,
            // otherwise "View invoice" linked to ViewUrl, while view_url always gets ViewUrl.
            string defaultButtonTextOfOnlinePaymentBlock = emailContentParam.CanPayInvoice
                ? BUTTON_TEXT_PAY_NOW : BUTTON_TEXT_VIEW_INVOICE;
            string url = emailContentParam.CanPayInvoice ? emailContentParam.PayUrl : emailContentParam.ViewUrl;

            // Only the user's body is HTML-encoded, and each CRLF or LF then becomes <br/>, so
            // "Hi\r\nThanks" becomes "Hi<br/>Thanks"; the replacement values go into the template
            // as given.
            string emailPreparedHTMLBody = VALNEVIK.Huxley.UI.Resources.Resources.InvoiceEmailTemplate
                .Replace(GenerateHTMLTemplateParameter("company_name"), emailContentParam.CompanyName)
                .Replace(GenerateHTMLTemplateParameter("view_url"), emailContentParam.ViewUrl)
                .Replace(GenerateHTMLTemplateParameter("pay_url"), url)
                .Replace(GenerateHTMLTemplateParameter("pay_now_button_text"), defaultButtonTextOfOnlinePaymentBlock)
                + Regex.Replace(HttpUtility.HtmlEncode(emailContentParam.EmailBody), @"\r?\n", "<br/>");
            return emailPreparedHTMLBody;
        }
    }
}
