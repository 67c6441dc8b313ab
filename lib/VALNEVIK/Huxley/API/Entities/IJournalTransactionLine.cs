namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One journal line loaded with the transaction it belongs to.</summary>
    public interface IJournalTransactionLine
    {
        IJournalTransaction Transaction { get; }
    }
}
