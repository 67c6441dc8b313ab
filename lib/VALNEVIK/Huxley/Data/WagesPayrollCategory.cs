/*
 * Payroll category whose constructor presets Type to Wages, so every instance starts as a wages
 * category.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A kind of wages.</summary>
    public class WagesPayrollCategory : PayrollCategory, IWagesPayrollCategory
    {
        public WagesPayrollCategory()
        {
            Type = PayrollCategoryType.Wages;
        }
    }
}
