namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    /// <summary>A suggested match: a statement line and a journal line of the same amount.</summary>
    public class MatchBankTransactionsWithJournalLines
    {
        public int BankFeedTransactionId { get; set; }
        public int JournalLineId { get; set; }
    }
}
