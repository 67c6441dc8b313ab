namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Names a journal line to load: its transaction and its own line id.</summary>
    public class JournalTransactionLineSummary
    {
        public JournalTransactionLineSummary(int journalTransactionId, int journalLineId)
        {
            JournalTransactionId = journalTransactionId;
            JournalLineId = journalLineId;
        }

        public int JournalTransactionId { get; }
        public int JournalLineId { get; }
    }
}
