namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Part of a line of a pay allocated to a job, as the pay employee screen adds it.</summary>
    public interface IEmployeePaymentTemplateFinancialLineJobAllocation : IEmployeePaymentTemplateJobAllocation
    {
    }
}
