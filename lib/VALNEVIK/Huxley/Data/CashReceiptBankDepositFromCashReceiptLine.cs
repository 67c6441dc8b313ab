/*
 * A receipt line that links a deposit to a cash receipt event. OriginalEventId repeats that
 * event's id and is left out of JSON.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashReceiptBankDepositFromCashReceiptLine : ICashReceiptEventBankDepositFromCashReceiptLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public decimal Amount { get; set; }
        public int CashReceiptEventId { get; set; }

        [JsonIgnore]
        public int OriginalEventId => CashReceiptEventId;
    }
}
