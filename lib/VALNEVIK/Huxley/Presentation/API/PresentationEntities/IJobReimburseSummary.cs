namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer's job with the expenses allocated to it that the customer is to reimburse.</summary>
    public interface IJobReimburseSummary
    {
        int Id { get; }
        string JobNumber { get; }
        string JobName { get; }
        decimal ReimbursableAmount { get; }
        bool IsReimbursed { get; }
    }
}
