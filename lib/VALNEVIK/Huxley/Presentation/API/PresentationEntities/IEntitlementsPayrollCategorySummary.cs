using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the entitlement payroll category list.</summary>
    public interface IEntitlementsPayrollCategorySummary
    {
        int Id { get; }
        string Description { get; }
        PayrollCategoryType Type { get; }
    }
}
