/*
 * Sets up the superannuation payroll category screen by attaching its own view once the controller
 * is initialised, and exposes that view with its concrete type.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    using VALNEVIK.Huxley.API.ValueObjects.Rules;
    using VALNEVIK.Huxley.Resources;
    using VALNEVIK.Huxley.UI.Controllers.General;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

    public class SuperannuationPayrollCategoryController : PayrollCategoryBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // Binds a new view to this controller and stores it in _presentationController after
            // initialisation.
            this._presentationController = new SuperannuationPayrollCategoryControllerView(this);
        }
        /// <summary>
        /// Hides the base property; the cast throws if base.ViewController is not a
        /// SuperannuationPayrollCategoryControllerView.
        /// </summary>
        public new SuperannuationPayrollCategoryControllerView ViewController
        {
            get { return (SuperannuationPayrollCategoryControllerView)base.ViewController; }
        }
    }
    
}
