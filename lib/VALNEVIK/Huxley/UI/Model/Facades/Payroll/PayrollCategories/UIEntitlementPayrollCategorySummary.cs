/*
 * Exposes an entitlement category summary's id, description and type for lists. Each value is read
 * from the wrapped summary on every access, and none raises a change notification.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIEntitlementPayrollCategorySummary : UIObject<IEntitlementsPayrollCategorySummary>
    {
        public UIEntitlementPayrollCategorySummary()
        {
        }

        public UIEntitlementPayrollCategorySummary(IEntitlementsPayrollCategorySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;

        public PayrollCategoryType Type => BusinessObject.Type;
    }
}
