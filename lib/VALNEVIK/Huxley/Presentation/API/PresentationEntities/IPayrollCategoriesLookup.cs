/*
 * Extends ILookupKey with a description, a category type and a wage type; both types are enums
 * from the payroll imports.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payroll category row for lookups.</summary>
    public interface IPayrollCategoriesLookup : ILookupKey
    {
        string Description { get; }
        PayrollCategoryType Type { get; }
        WagePayrollCategoryType WageType { get; }
    }
}
