using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A row of the tax payroll category list.</summary>
    public interface ITaxesPayrollCategorySummary
    {
        int Id { get; }
        string Description { get; }
        PayrollCategoryType Type { get; }
    }
}
