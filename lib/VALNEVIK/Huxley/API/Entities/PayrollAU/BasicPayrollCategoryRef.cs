/*
 * A plain settable reference to a payroll category: its id, its kind, and whether the user defined
 * it.
 */
namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    public class BasicPayrollCategoryRef : IBasicPayrollCategoryRef
    {
        public int PayrollCategoryId { get; set; }
        public PayrollCategoryType PayrollCategoryType { get; set; }
        public bool IsUserDefined { get; set; }
    }
}
