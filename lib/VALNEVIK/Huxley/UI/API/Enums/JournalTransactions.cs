namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The journal the transaction journal opens on.</summary>
    public enum JournalTransactions
    {
        General,
        Payroll,
        PaySuperannuation,
    }
}
