/*
 * One journal line posting Amount to an account, with IsCredit telling its side and optional tax
 * code, tax amount and collected flag.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class GeneralJournalLine : IGeneralAccountingEventLine
    {
        public int AccountId { get; set; }
        public decimal Amount { get; set; }
        public bool IsCredit { get; set; }
        public string Memo { get; set; }
        public bool IsReconciled { get; set; }
        public int? TaxCodeId { get; set; }
        public decimal? TaxAmount { get; set; }
        public bool? IsCollected { get; set; }
    }
}
