using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>A payroll category that a state can count as taxable wages.</summary>
    public class TaxablePayrollCategoryContainer
    {
        public int PayrollCategoryId { get; set; }
        public StatePayrollTaxPayrollCategoryType PayrollCategoryType { get; set; }
        public string Name { get; set; }
    }
}
