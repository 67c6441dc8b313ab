namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line of a pay with the payroll category it is of.</summary>
    public interface IEmployeePaymentTemplateLine : IEmployeePaymentTemplateLineBase
    {
        int PayrollCategoryId { get; set; }
    }
}
