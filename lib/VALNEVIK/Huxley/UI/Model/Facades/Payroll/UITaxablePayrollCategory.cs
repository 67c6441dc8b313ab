using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    /// <summary>A payroll category on the state payroll tax screen, ticked when the state counts it as taxable wages.</summary>
    public class UITaxablePayrollCategory
    {
        public int PayrollCategoryId { get; set; }
        public StatePayrollTaxPayrollCategoryType PayrollCategoryType { get; set; }
        public string Name { get; set; }
        public bool Selected { get; set; }
    }
}
