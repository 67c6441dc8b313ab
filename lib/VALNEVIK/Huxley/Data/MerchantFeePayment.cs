/*
 * A merchant fee tied to a received payment and optionally to a refund. Its amount and effective
 * tax amount start as fresh MutableAmount instances, never null on construction.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class MerchantFeePayment : IMerchantFeePayment
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int ReceivePaymentId { get; set; }
        public int? PayRefundId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public MutableAmount EffectiveTaxAmount { get; set; } = new MutableAmount();
    }
}
