namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A posted journal line as the export writes it.</summary>
    public interface ITransactionJournalDetail : IJournalTransaction
    {
    }
}
