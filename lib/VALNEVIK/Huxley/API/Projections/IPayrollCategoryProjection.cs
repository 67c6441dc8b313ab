/*
 * A payroll category as a pay run reads it. Only Id, Name and Type are settable; the rest are
 * read-only. Two single touch payroll categories, StpCategory and Stp2Category, are held side by
 * side.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A payroll category as a pay run reads it.</summary>
    public interface IPayrollCategoryProjection
    {
        int Id { get; set; }
        string Name { get; set; }
        PayrollCategoryType Type { get; set; }
        string Description { get; }
        bool IsSystem { get; }
        STPCategory StpCategory { get; }
        STPCategory Stp2Category { get; }
        WagePayrollCategoryType WageType { get; }
        int? AccountId { get; }
        int? ExpenseAccountId { get; }
    }
}
