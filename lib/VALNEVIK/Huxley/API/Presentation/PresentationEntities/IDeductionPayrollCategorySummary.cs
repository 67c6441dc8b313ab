using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A row of the deduction payroll category list.</summary>
    public interface IDeductionPayrollCategorySummary
    {
        int Id { get; }
        string Description { get; }
        PayrollCategoryType Type { get; }
    }
}
