namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An employee with the company and superannuation fund details for a superannuation choice letter.</summary>
    public interface IEmployeeSuperFundSummary
    {
        int Id { get; }
        string EmployeeName { get; }
        string CardId { get; }
        string TFN { get; }
        string CompanyName { get; }
        string ABN { get; }
        int? SuperFundId { get; }
        string SuperFundName { get; }
        string SuperFundNum { get; }
        string SuperFundContactPhone { get; }
        string SuperFundWWW { get; }
    }
}
