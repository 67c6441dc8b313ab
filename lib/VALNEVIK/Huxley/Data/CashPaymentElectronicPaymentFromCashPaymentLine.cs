/*
 * A cash payment line tied to a cash payment event. It keeps its amount in a MutableAmount, while
 * the base line interface sees a decimal.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashPaymentElectronicPaymentFromCashPaymentLine : ICashPaymentEventElectronicPaymentFromCashPaymentLine
    {
        public int? AccountId { get; set; }
        public int? JobId { get; set; }
        public MutableAmount Amount { get; set; } = new MutableAmount();
        public int CashPaymentEventId { get; set; }

        [JsonIgnore]
        public int LinkedEventId => CashPaymentEventId;

        /// <summary>
        /// Both accessors go through Amount.Value, so Amount must not be null when this view is
        /// used.
        /// </summary>
        decimal ICashPaymentEventLineBase.Amount
        {
            get { return Amount.Value; }
            set { Amount.Value = value; }
        }
    }
}
