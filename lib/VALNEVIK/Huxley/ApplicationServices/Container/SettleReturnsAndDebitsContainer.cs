/*
 * Gathers what settling a refund against a purchase needs: the refund event and its line, the
 * linked purchase, that purchase's card, the payment method, the next event id and a validator.
 * IsFinanciallyEditable is a nullable bool, so it can be left unset, unlike the plain bool in the
 * other event containers.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SettleReturnsAndDebitsContainer : ISettleReturnsAndDebitsContainer
    {
        public IReceiveRefundEvent ReceiveRefundEvent { get; set; }
        public string NextEventId { get; set; }
        public IReceiveRefundForPurchaseEventLine RefundEventLine { get; set; }
        public IPurchaseEvent LinkedPurchase { get; set; }
        public ICard PurchaseCard { get; set; }
        public IPaymentMethod PaymentMethod { get; set; }
        public bool? IsFinanciallyEditable { get; set; }
        public IValidator EventValidationRule { get; set; }
    }
}
