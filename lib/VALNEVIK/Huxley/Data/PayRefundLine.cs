/*
 * Refunds an amount against one sale event, with an optional account and foreign amount. Amount
 * starts non-null.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class PayRefundLine : IPayRefundEventLine
    {
        public int? AccountId { get; set; }
        public int SaleEventId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
    }
}
