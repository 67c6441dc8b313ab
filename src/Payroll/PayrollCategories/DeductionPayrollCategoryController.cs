/*
 * Pairs a deduction payroll category list controller with a view controller that loads the
 * deduction category summary. On initialisation the outer controller builds the view and stores it
 * in the base presentation field, and the typed ViewController property casts the base view back
 * to that type. The view is built from the parent's context and three entity types, and its
 * background work puts the service's deduction summary into the work result.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class DeductionPayrollCategoryController : PayrollCategoryBaseController
    {
        protected override void OnAfterInitializedController()
        {
            _presentationController = new DeductionPayrollCategoryControllerView(this);
        }

        /// <summary>
        /// An explicit cast, so it throws InvalidCastException if the base view is anything other
        /// than the deduction view created during initialisation.
        /// </summary>
        public DeductionPayrollCategoryControllerView ViewController => (DeductionPayrollCategoryControllerView)base.ViewController;
    }

    public class DeductionPayrollCategoryControllerView : SimplePresentationController<IPresentationPayrollService, UIDeductionPayrollCategorySummary, IDeductionPayrollCategorySummary>
    {
        private DeductionPayrollCategoryController parentController;

        /// <summary>
        /// The parent is kept so the view can reach its owning controller; its context is handed
        /// straight to the base constructor.
        /// </summary>
        internal DeductionPayrollCategoryControllerView(DeductionPayrollCategoryController parent) :
            base(parent.Context, new[] { typeof(IDeductionPayrollCategory),
                                                            typeof(IPayrollCategory),
                                                            typeof(IDeductionPayrollCategorySummary)})
        {
            parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            e.Result = this.ObjectService.GetDeductionPayrollCategorySummary();
        }
    }
}
