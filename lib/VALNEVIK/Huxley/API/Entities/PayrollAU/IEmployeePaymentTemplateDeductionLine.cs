namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A deduction line of a pay.</summary>
    public interface IEmployeePaymentTemplateDeductionLine : IEmployeePaymentTemplateLineBase
    {
        int DeductionPayrollCategoryId { get; set; }
    }
}
