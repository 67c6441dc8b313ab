/*
 * Builds the payment-request SMS sent to one recipient and keeps the text within a single
 * 160-character message. BuildSMSMessage sets the sender name and one recipient entry, and the
 * content is chosen by BuildSMSContent. The longest wording is tried first, with greeting and
 * sender name; if it does not fit, the sender name is dropped, then the recipient name is
 * shortened, and finally the greeting is removed. A space is always kept for the invoice link
 * message, which carries a placeholder in place of the final short URL.
 */
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class SMSMessageBuilder : ISMSMessageBuilder
    {
        /// <summary>
        /// A sender name shorter than FromNameMinLength after trimming is replaced by a default,
        /// and one longer than FromNameMaxLength is cut.
        /// </summary>
        private const int FromNameMinLength = 3;
        private const int FromNameMaxLength = 11;
        private const int SmsFullContentMaxLength = 160;

        public ISmsMessage BuildSMSMessage(string fromName, string toName, string toPhoneNumber, string formattedAmount, bool isPartPayment = false, bool hasOverdueInstallment = false)
        {
            ISmsMessage smaMessage = ARLiveDynamicType<ISmsMessage>.NewInstance();
            smaMessage.FromName = BuildFromName(fromName);
            // The same raw fromName feeds both the sender field, which is bounded by
            // BuildFromName, and the message text, which is only trimmed.
            smaMessage.To = new[] { BuildSMSMessageTo(fromName, toName, toPhoneNumber, formattedAmount, isPartPayment, hasOverdueInstallment) };

            return smaMessage;
        }

        private ISmsMessageTo BuildSMSMessageTo(string fromName, string toName, string toPhoneNumber, string formattedAmount, bool isPartPayment, bool hasOverdueInstallment)
        {
            var smaMessageTo = ARLiveDynamicType<ISmsMessageTo>.NewInstance();
            fromName = fromName.Trim();
            // A blank recipient name becomes null, which later selects the wording without a
            // greeting and leaves ToName null.
            toName = toName.IsBlank() ? null : toName.Trim();
            smaMessageTo.Content = BuildSMSContent(fromName, toName, formattedAmount, isPartPayment, hasOverdueInstallment);
            // ToName always gets the full trimmed name, even when the content uses a shortened
            // one.
            smaMessageTo.ToName = toName;
            smaMessageTo.ToPhoneNumber = toPhoneNumber;

            return smaMessageTo;
        }

        private string BuildFromName(string fromName)
        {
            fromName = fromName.Trim();

            if (fromName.Length > FromNameMaxLength)
            {
                // Example: "Acme Plumbing Ltd" is cut to its first 11 characters, "Acme Plumbi";
                // TrimEnd removes a trailing space if the cut ends on one.
                fromName = fromName.Substring(0, FromNameMaxLength).TrimEnd();
            }

            if (fromName.Length < FromNameMinLength)
            {
                // Names such as "Al" fall back to the localised default sender name.
                return Languages.SMSDefaultFromName;
            }            

            return fromName;
        }

        private string BuildSMSContent(string fromName, string toName, string formattedAmount, bool isPartPayment, bool hasOverdueInstallment)
        {
            // An SMS can contain up to 160 characters. We need to take the max length of the public invoice link into account.
            // We will first try to generate the content to be as full as it can be (that means the toName or from name if provided) then based on the available space we eventually try a version with truncated name or no name at all.

            var contentWithoutInvoiceLinkMaxLength = GetContentWithoutInvoiceLinkMaxLength();

            // If the toName is empty (no name) then we send the "no name options". Else, we try the max content length before attempting the shorter Toname version.

            if (!toName.IsBlank())
            {
                // Only the greeting path can shorten the recipient name; both paths return content
                // that already ends with the link message.
                return BuildSMSContentWithToName(fromName, toName, formattedAmount, isPartPayment, hasOverdueInstallment, contentWithoutInvoiceLinkMaxLength);
            }
            else
            {
                return BuildSMSContentWithoutToName(fromName, formattedAmount, isPartPayment, hasOverdueInstallment, contentWithoutInvoiceLinkMaxLength);
            }
        }

        private int GetContentWithoutInvoiceLinkMaxLength()
        {
            // We need to substract Invoice link message length + short url length from here. The URL will be replaced after SMS content is built
            var expectedShortPublicUrlLengthMaxValue = Languages.SMSContent_ExampleShortUrl.Length;

            // Example: if the link message without a URL is 20 characters and the example short
            // URL is 25, then 160 − 45 leaves 115 characters for the text before the link.
            var contentWithoutInvoiceLinkMaxLength = SmsFullContentMaxLength - (string.Format(Languages.SMSContent_InvoiceLinkMessage, "").Length + expectedShortPublicUrlLengthMaxValue);
            return contentWithoutInvoiceLinkMaxLength;
        }

        private string BuildSMSContentWithoutToName(string fromName, string formattedAmount, bool isPartPayment, bool hasOverdueInstallment, int contentWithoutInvoiceLinkMaxLength)
        {
            // There are three wordings: a full payment, a part payment, and a part payment with an
            // overdue instalment. The part-payment formats take the amount first and the sender
            // second, which is the reverse of the full-payment format.
            var smsMessage = !isPartPayment ? string.Format(Languages.SMSContent_WithFromName, fromName, formattedAmount) :
                                                 !hasOverdueInstallment ? string.Format(Languages.SMSContent_PartPayment_WithFromName, formattedAmount, fromName) :
                                                                          string.Format(Languages.SMSContent_OverduePartPayment_WithFromName, formattedAmount, fromName);

            // If the text is too long, the wording without the sender name is used; that shorter
            // version is not measured again.
            if (smsMessage.Length > contentWithoutInvoiceLinkMaxLength)
            {
                smsMessage = !isPartPayment ? string.Format(Languages.SMSContent_NoFromName, formattedAmount) :
                                                 !hasOverdueInstallment ? string.Format(Languages.SMSContent_PartPayment_NoFromName, formattedAmount) :
                                                                          string.Format(Languages.SMSContent_OverduePartPayment_NoFromName, formattedAmount);
            }

            // The placeholder stands where the short URL goes; its length was reserved through the
            // example URL in GetContentWithoutInvoiceLinkMaxLength.
            var smsPublicInvoiceLink = string.Format(Languages.SMSContent_InvoiceLinkMessage, Languages.SMSContent_ShortPublicUrlPlaceholder);
            var content = smsMessage + smsPublicInvoiceLink;

            return content;
        }

        private string BuildSMSContentWithToName(string fromName, string toName, string formattedAmount, bool isPartPayment, bool hasOverdueInstallment, int contentWithoutInvoiceLinkMaxLength)
        {
            // These are the same three wordings as the no-name path, each prefixed with a "Hi
            // name," greeting.
            var smsMessage = !isPartPayment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_WithFromName, fromName, formattedAmount)) :
                                                 !hasOverdueInstallment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_PartPayment_WithFromName, formattedAmount, fromName)) :
                                                                          ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_OverduePartPayment_WithFromName, formattedAmount, fromName));

            if (smsMessage.Length > contentWithoutInvoiceLinkMaxLength)
            {
                smsMessage = !isPartPayment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_NoFromName, formattedAmount)) :
                                                 !hasOverdueInstallment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_PartPayment_NoFromName, formattedAmount)) :
                                                                          ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_OverduePartPayment_NoFromName, formattedAmount));

                if (smsMessage.Length > contentWithoutInvoiceLinkMaxLength)
                {
                    // Example: with a budget of 115 and a message of 125, 10 characters must go;
                    // "Christopher" (11 characters) is cut to "C", while "Ann" would give -7 and
                    // fall back to the wording without a greeting.
                    var charactersNumberToTrim = smsMessage.Length - contentWithoutInvoiceLinkMaxLength;

                    // If the overflow is larger than the name, the content is built without the
                    // recipient name instead.
                    var trimmedUntil = toName.Length - charactersNumberToTrim;
                    if (trimmedUntil < 0)
                    {
                        return BuildSMSContentWithoutToName(fromName, formattedAmount, isPartPayment, hasOverdueInstallment, contentWithoutInvoiceLinkMaxLength);
                    }

                    // Trim can remove a trailing space left by the cut, which makes the result
                    // slightly shorter than the budget.
                    toName = toName.Substring(0, trimmedUntil).Trim();

                    smsMessage = !isPartPayment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_NoFromName, formattedAmount)) :
                                    !hasOverdueInstallment ? ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_PartPayment_NoFromName, formattedAmount)) :
                                                             ConcatToNameWithSMSMessage(toName, string.Format(Languages.SMSContent_OverduePartPayment_NoFromName, formattedAmount));
                }
            }

            var smsPublicInvoiceLink = string.Format(Languages.SMSContent_InvoiceLinkMessage, Languages.SMSContent_ShortPublicUrlPlaceholder);
            var content = smsMessage + smsPublicInvoiceLink;

            return content;
        }

        /// <summary>
        /// SMS content:
        /// Hi [customerName], [smsMessage]
        /// </summary>
        private string ConcatToNameWithSMSMessage(string toName, string smsMessage)
        {
            // The first letter is lowered so the message reads on after the greeting: "Payment
            // due" becomes "Hi Ann, payment due".
            if (smsMessage.Length > 0)
                smsMessage = char.ToLower(smsMessage[0]) + smsMessage.Substring(1);
            return $"Hi {toName}, {smsMessage}";
        }
    }
}
