using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A payroll category: a kind of wages, superannuation, entitlement, deduction, expense or tax.</summary>
    public interface IPayrollCategory : IAggregateRoot
    {
        string Name { get; set; }
        string Description { get; }
        PayrollCategoryType Type { get; set; }
        STPCategory StpCategory { get; set; }
        int? LinkedAccountId { get; set; }
    }
}
