/*
 * One refund line: account, description, amount and optional foreign amount; Amount starts as a
 * new MutableAmount.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class ReceiveRefundLine : IReceiveRefundForPurchaseEventLine
    {
        public int? AccountId { get; set; }
        public string Description { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public decimal? AmountForeign { get; set; }
    }
}
