using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>
    /// A journal line posted by a business event. A line that charges or pays a sale or purchase
    /// names it in AppliedToEventId (the sale or purchase's own receivable or payable line too).
    /// </summary>
    public class JournalTransaction : IJournalTransaction, IFindTransactionDebitCredit, IBusinessObject
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int BusinessEventId { get; set; }
        public Guid BusinessEventUid { get; set; }
        public SourceJournalType SourceJournal { get; set; }
        public string Src { get; set; }
        public string IdNumber { get; set; }
        public DateTime Date { get; set; }
        public int AccountId { get; set; }
        public int? CardId { get; set; }
        public int? JobId { get; set; }
        public int? ItemId { get; set; }
        public int? CategoryId { get; set; }
        public int? PayrollCategoryId { get; set; }
        public int? AppliedToEventId { get; set; }
        public string Memo { get; set; }
        public string Payee { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public bool IsVoid { get; set; }
        public bool IsPeriod13 { get; set; }
        public bool IsReconciled { get; set; }
        public bool IsBankFeedMatch { get; set; }
    }
}
