/*
 * Read-only wrapper over a superannuation payroll category summary. Each property reads through to
 * the wrapped summary on every access, so nothing is cached here. No property has a setter, so no
 * change notification is ever raised.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UISuperannuationPayrollCategorySummary : UIObject<ISuperannuationPayrollCategorySummary>
    {
        public UISuperannuationPayrollCategorySummary()
        {
        }

        public UISuperannuationPayrollCategorySummary(ISuperannuationPayrollCategorySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;

        public PayrollCategoryType Type => BusinessObject.Type;

        /// <summary>
        /// The enum is named by its full namespace, so it comes from the payroll enums namespace
        /// and not from the usings above.
        /// </summary>
        public VALNEVIK.Huxley.API.Enums.Payroll.SuperannuationContributionBasis ContributionBasis => BusinessObject.ContributionBasis;
    }
}
