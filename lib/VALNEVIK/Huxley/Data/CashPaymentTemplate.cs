/*
 * Holds a reusable cash payment: the header fields and lines of the event, without its date, event
 * number or foreign-currency fields, plus template flags.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class CashPaymentTemplate : ICashPaymentEventTemplate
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
        public decimal PaidAmount { get; set; }
        public IList<ICashPaymentEventLineBase> Lines { get; set; } = new List<ICashPaymentEventLineBase>();
    }
}
