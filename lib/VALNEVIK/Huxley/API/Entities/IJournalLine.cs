namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A journal line of a bank or card account as reconciliation sees it: its stored line id and whether it is cleared.</summary>
    public interface IJournalLine
    {
        int JournalLineId { get; }
        bool Cleared { get; set; }
    }
}
