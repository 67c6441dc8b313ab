namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Part of a line of a pay allocated to a job.</summary>
    public interface IEmployeePaymentTemplateJobAllocation
    {
        int JobId { get; set; }
        decimal? Amount { get; set; }
    }
}
