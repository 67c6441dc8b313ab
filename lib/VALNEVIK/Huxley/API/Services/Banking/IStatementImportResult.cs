namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>What became of one line of an imported bank statement, with the line as the file gave it.</summary>
    public interface IStatementImportResult
    {
        ImportResultType Type { get; }
        string OriginalDate { get; }
        string OriginalCheque { get; }
        string OriginalPayee { get; }
        string OriginalAmount { get; }
    }
}
