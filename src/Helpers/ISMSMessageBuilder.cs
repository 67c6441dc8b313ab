/*
 * Builds an ISmsMessage from the sender name, recipient name, phone number and formatted amount.
 * The part-payment and overdue-instalment flags default to false.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.SecureInvoicing;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface ISMSMessageBuilder
    {
        ISmsMessage BuildSMSMessage(string fromName, string toName, string toPhoneNumber, string formattedAmount,
            bool isPartPayment = false, bool hasOverdueInstallment = false);
    }
}
