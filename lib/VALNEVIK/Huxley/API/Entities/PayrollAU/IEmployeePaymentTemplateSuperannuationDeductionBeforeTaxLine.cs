namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A superannuation line deducted before tax.</summary>
    public interface IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine : IEmployeePaymentTemplateLineBase
    {
        int SuperannuationDeductionBeforeTaxPayrollCategoryId { get; set; }
    }
}
