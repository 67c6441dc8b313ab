namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer whose statement can be printed, with what the customer owes.</summary>
    public interface IPrintStatementsSummary
    {
        int Id { get; }
        string Payee { get; }
        decimal BalanceDue { get; }
        decimal Overdue { get; }
    }
}
