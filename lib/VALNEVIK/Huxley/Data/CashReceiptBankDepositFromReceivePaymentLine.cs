/*
 * A receipt line that links a deposit to a receive-payment event. OriginalEventId repeats that
 * event's id and is left out of JSON.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashReceiptBankDepositFromReceivePaymentLine : ICashReceiptEventBankDepositFromReceivePaymentLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public decimal Amount { get; set; }
        public int ReceivePaymentEventId { get; set; }

        [JsonIgnore]
        public int OriginalEventId => ReceivePaymentEventId;
    }
}
