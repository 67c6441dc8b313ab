/*
 * A pay liability payment event: its date, paying account and card, memo and statement text, and
 * lines of the base liability line type.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PayLiability : IPayLiabilityEvent
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public int? AccountId { get; set; }
        public int? CardId { get; set; }
        public string Memo { get; set; }
        public string StatementText { get; set; }
        public bool ChequeAlreadyPrinted { get; set; }
        public IList<IPayLiabilityEventLineBase> Lines { get; set; } = new List<IPayLiabilityEventLineBase>();
        /// <summary>
        /// Extra named values keyed by string. The map starts as an empty dictionary, so it needs
        /// no null check before use.
        /// </summary>
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
    }
}
