/*
 * Drives the entitlement payroll category summary list. On initialisation, the controller creates
 * a view controller that loads the summary from the presentation payroll service. The view
 * controller builds its base from the parent's context and three entity types. Its DoWork puts the
 * service's summary into the background work result.
 */
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class EntitlementPayrollCategoryController : PayrollCategoryBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view controller is created here, after initialisation, so that the parent's
            // Context is ready when the view's constructor reads it.
            _presentationController = new EntitlementPayrollCategoryControllerView(this);
        }

        public new EntitlementPayrollCategoryControllerView ViewController
        {
            get
            {
                // This cast holds because OnAfterInitializedController always stores an
                // EntitlementPayrollCategoryControllerView.
                return (EntitlementPayrollCategoryControllerView)base.ViewController;
            }
        }
    }

    public class EntitlementPayrollCategoryControllerView : SimplePresentationController<IPresentationPayrollService, UIEntitlementPayrollCategorySummary, IEntitlementsPayrollCategorySummary>
    {
        private EntitlementPayrollCategoryController parentController;

        internal EntitlementPayrollCategoryControllerView(EntitlementPayrollCategoryController parent) : base(parent.Context, new[] { typeof(IEntitlementPayrollCategory), typeof(IPayrollCategory), typeof(IEntitlementsPayrollCategorySummary) })
        {
            parentController = parent;
        }

        protected override void DoWork(System.ComponentModel.DoWorkEventArgs e)
        {
            // Setting e.Result hands the summary to the completion side of the background work,
            // which follows the System.ComponentModel DoWork pattern.
            e.Result = ObjectService.GetEntitlementsPayrollCategorySummary();
        }
    }
}
