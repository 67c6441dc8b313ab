namespace VALNEVIK.Huxley.API.Services.Banking
{
    /// <summary>Whether a bank statement line was imported or rejected.</summary>
    public enum ImportResultType
    {
        Imported,
        Rejected
    }
}
