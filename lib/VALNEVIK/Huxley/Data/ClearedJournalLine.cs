using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// Whether one posted journal line of a bank or card account is cleared (ticked against a
    /// statement) and, once reconciled, the statement date it was reconciled at. Keyed by the
    /// kind and id of its event, its account and its place among the event's lines on that account.
    /// </summary>
    public class ClearedJournalLine : IBusinessObject
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string EventKind { get; set; }
        public int BusinessEventId { get; set; }
        public int AccountId { get; set; }
        public int LineNumber { get; set; }
        public bool Cleared { get; set; }
        public DateTime? ReconciledDate { get; set; }
    }
}
