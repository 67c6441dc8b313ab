/*
 * Holds one activity slip transaction and its lines; the concrete line list is what gets stored,
 * and Lines wraps it for callers that work through the interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySlipTransaction : IActivitySlipTransaction
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int? CustomerId { get; set; }
        public DateTime ActivitySlipTransactionDate { get; set; }
        public int? SaleEventId { get; set; }
        public List<ActivitySlipTransactionLine> TransactionLines { get; set; } = new List<ActivitySlipTransactionLine>();
        /// <summary>
        /// Each read builds a new wrapper over the same list, so edits through it reach
        /// TransactionLines; keeping it out of JSON stops the lines being written twice.
        /// </summary>
        [JsonIgnore]
        public IList<IActivitySlipTransactionLine> Lines => new ActivitySlipTransactionLineView(TransactionLines);
    }
}
