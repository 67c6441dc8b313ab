namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the superannuation fund list.</summary>
    public interface ISuperannuationFundSummary
    {
        int Id { get; }
        string Description { get; }
        string EmployerMembershipNumber { get; }
    }
}
