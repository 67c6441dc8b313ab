using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the expense payroll category list.</summary>
    public interface IExpensePayrollCategorySummary
    {
        int Id { get; }
        string Description { get; }
        PayrollCategoryType Type { get; }
    }
}
