/*
 * A payroll category whose constructor sets Type to Tax.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A tax withheld from pay.</summary>
    public class TaxPayrollCategory : PayrollCategory, ITaxPayrollCategory
    {
        public TaxPayrollCategory()
        {
            Type = PayrollCategoryType.Tax;
        }
    }
}
