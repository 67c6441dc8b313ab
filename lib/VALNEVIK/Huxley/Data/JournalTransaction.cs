/*
 * A flat journal-line record that also serves as a one-line journal and as a debit/credit view.
 * The same object can therefore be passed wherever lines or a transaction are expected. Its
 * derived members are kept out of JSON.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A journal line a business event posts, with what the event says about it.</summary>
    public class JournalTransaction : IJournalTransaction, IFindTransactionDebitCredit, IJournalLine
    {
        public int BusinessEventId { get; set; }

        /// <summary>The kind of stored record of the event (its ids are counted per kind).</summary>
        public string EventRecordType { get; set; }
        public Guid BusinessEventUid { get; set; }
        public SourceJournalType SourceJournal { get; set; }
        public VALNEVIK.Huxley.API.Enums.BusinessEventOfType BusinessEventType { get; set; }
        public string Src { get; set; }
        public string IdNumber { get; set; }
        public DateTime Date { get; set; }
        public int AccountId { get; set; }
        public int? CardId { get; set; }
        public int? JobId { get; set; }
        public int? ItemId { get; set; }
        public int? CategoryId { get; set; }
        public int? PayrollCategoryId { get; set; }
        public string Memo { get; set; }
        public string Payee { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public bool IsVoid { get; set; }
        public bool IsPeriod13 { get; set; }
        public bool IsReconciled { get; set; }
        public bool IsBankFeedMatch { get; set; }
        public int JournalLineId { get; set; }
        public bool Cleared { get; set; }
        public DateTime? ReconciledDate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public bool IsPostedToAccounts => !IsVoid;
        /// <summary>
        /// Builds a fresh one-element array holding this object on each read, so the record acts as
        /// a journal with a single line.
        /// </summary>
        public IEnumerable<IJournalTransaction> JournalLines => new IJournalTransaction[] { this };

        [Newtonsoft.Json.JsonIgnore]
        public bool IsCredit => Credit != 0;

        [Newtonsoft.Json.JsonIgnore]
        public VALNEVIK.Huxley.API.Core.MutableAmount Amount => new VALNEVIK.Huxley.API.Core.MutableAmount(() => IsCredit ? Credit : Debit, v => { if (IsCredit) Credit = v; else Debit = v; });
    }
}
