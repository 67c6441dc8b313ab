/*
 * Holds a reusable cash receipt: the header fields and lines of the event, without its date, event
 * number, foreign-currency or banking fields, plus template flags.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashReceiptTemplate : ICashReceiptEventTemplate
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        /// <summary>
        /// This flag is nullable, so it has an unset state besides true and false.
        /// </summary>
        public bool? SaveChanges { get; set; }
        public bool IsCollected { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public int? CategoryId { get; set; }
        public bool IsTaxInclusive { get; set; }
        public decimal ReceivedAmount { get; set; }
        public IList<ICashReceiptEventLineBase> Lines { get; set; } = new List<ICashReceiptEventLineBase>();
    }
}
