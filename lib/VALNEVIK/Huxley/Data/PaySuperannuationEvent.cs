/*
 * A superannuation payment event with lines, reversal links, and an IsNew flag that can be forced.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class PaySuperannuationEvent : IPaySuperannuationEvent
    {
        /// <summary>
        /// Null until IsNew is set, and while null IsNew follows Id == 0. For example, with Id 0,
        /// setting IsNew to false makes it read false. The setter takes a bool, so the override can
        /// never be cleared again.
        /// </summary>
        private bool? _isNew;

        public int Id { get; set; }

        /// <summary>
        /// Not serialized, so after a JSON round trip IsNew falls back to the Id rule.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew ?? Id == 0; }
            set { _isNew = value; }
        }

        public string EventId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string Memo { get; set; }
        public int? AccountId { get; set; }
        public bool IsReversal { get; set; }
        public int? ReversalBusinessEventId { get; set; }
        public int? ReversedPaySuperannuationEventId { get; set; }

        [JsonIgnore]
        public bool IsFinanciallyEditable { get; set; }

        public IList<IPaySuperannuationEventLine> Lines { get; set; } = new List<IPaySuperannuationEventLine>();
    }
}
