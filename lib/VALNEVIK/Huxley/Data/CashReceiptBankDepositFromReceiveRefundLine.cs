/*
 * A receipt line that links a deposit to a receive-refund event. OriginalEventId repeats that
 * event's id and is left out of JSON.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashReceiptBankDepositFromReceiveRefundLine : ICashReceiptEventBankDepositFromReceiveRefundLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public decimal Amount { get; set; }
        public int ReceiveRefundEventId { get; set; }

        [JsonIgnore]
        public int OriginalEventId => ReceiveRefundEventId;
    }
}
