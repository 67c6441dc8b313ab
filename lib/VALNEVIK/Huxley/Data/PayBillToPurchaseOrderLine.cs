/*
 * Applies part of a bill payment to one purchase order, with an optional account and foreign
 * amount. Amount starts non-null.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class PayBillToPurchaseOrderLine : IPayBillToPurchaseOrderLine
    {
        public int PurchaseOrderId { get; set; }
        public int? AccountId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
    }
}
