using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A refund of a supplier's debit being entered, with the debit, the supplier and what the screen needs around it.</summary>
    public interface ISettleReturnsAndDebitsContainer : IObjectContainer
    {
        IReceiveRefundEvent ReceiveRefundEvent { get; set; }
        string NextEventId { get; }
        IReceiveRefundForPurchaseEventLine RefundEventLine { get; }
        IPurchaseEvent LinkedPurchase { get; }
        ICard PurchaseCard { get; }
        IPaymentMethod PaymentMethod { get; }
        bool? IsFinanciallyEditable { get; set; }
        /// <summary>The rules a stored refund is held to; one that breaks them can no longer be changed.</summary>
        IValidator EventValidationRule { get; }
    }
}
