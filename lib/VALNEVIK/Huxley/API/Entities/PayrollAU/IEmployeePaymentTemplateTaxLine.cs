namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A tax line of a pay.</summary>
    public interface IEmployeePaymentTemplateTaxLine : IEmployeePaymentTemplateLineBase
    {
        int TaxPayrollCategoryId { get; set; }
    }
}
