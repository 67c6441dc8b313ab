/*
 * Applies part of a bill payment to one purchase event. It has an optional account, an optional
 * foreign amount, and a gain or loss amount with its account. Amount starts non-null.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class PayBillToPurchaseEventLine : IPayBillToPurchaseEventLine
    {
        public int PurchaseEventId { get; set; }
        public int? GainLossAccountId { get; set; }
        public decimal? GainLossAmount { get; set; }
        public int? AccountId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
    }
}
