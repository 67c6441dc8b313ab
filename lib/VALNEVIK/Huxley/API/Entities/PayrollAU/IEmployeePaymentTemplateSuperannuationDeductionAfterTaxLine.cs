namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A superannuation line deducted after tax.</summary>
    public interface IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine : IEmployeePaymentTemplateLineBase
    {
        int SuperannuationDeductionAfterTaxPayrollCategoryId { get; set; }
    }
}
