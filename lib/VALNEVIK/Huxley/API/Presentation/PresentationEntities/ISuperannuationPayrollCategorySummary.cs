/*
 * Getters only, so a row is read but never edited through this interface; IsSuper on its Type
 * tells whether it is a superannuation kind.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A row of the superannuation payroll category list.</summary>
    public interface ISuperannuationPayrollCategorySummary
    {
        int Id { get; }
        string Description { get; }
        PayrollCategoryType Type { get; }
        VALNEVIK.Huxley.API.Enums.Payroll.SuperannuationContributionBasis ContributionBasis { get; }
    }
}
