#region Using Directives

using System.Text;
using VALNEVIK.Huxley.UI.API.Base;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    /// <summary>
    /// The class to take care on how the email body is prepared.
    /// This is used only for invoice.
    /// </summary>
    public class MapiBodyHelper : EmailBodyHelper
    {
        #region Instance Creation

        /// <summary>
        /// Creates the email body helper.
        /// </summary>
        /// <param name="context">UI context to access helpers or service</param>
        public MapiBodyHelper(IUIContext context)
            : base(context)
        {
        }

        #endregion Instance Creation

        /// <summary>
        /// Builds plain text with line breaks despite the method name. The pay link is added only
        /// when the invoice can be paid.
        /// </summary>
        protected override string PrepareHTMLInvoiceBody(EmailContentParam emailContentParam)
        {
            // Two blank lines separate the user's body from the appended links.
            var emailBody = new StringBuilder(emailContentParam.EmailBody)
                .AppendLine()
                .AppendLine()
                .Append("View full invoice details: ")
                .Append(emailContentParam.ViewUrl)
                .AppendLine();

            if (emailContentParam.CanPayInvoice)
            {
                emailBody.AppendLine()
                    .Append("Pay now: ")
                    .Append(emailContentParam.PayUrl);
            }

            return emailBody.ToString();
        }
    }
}
