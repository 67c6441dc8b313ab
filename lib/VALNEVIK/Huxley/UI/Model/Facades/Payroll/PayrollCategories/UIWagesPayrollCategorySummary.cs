/*
 * Read-only wrapper exposing a wages payroll category summary's id, description and category type.
 * Its summary interface comes from the Presentation.API namespace, and every property reads
 * straight through.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIWagesPayrollCategorySummary : UIObject<IWagesPayrollCategorySummary>
    {
        public UIWagesPayrollCategorySummary()
        {
        }

        public UIWagesPayrollCategorySummary(IWagesPayrollCategorySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;

        public PayrollCategoryType Type => BusinessObject.Type;
    }
}
