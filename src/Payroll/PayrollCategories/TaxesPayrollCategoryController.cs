/*
 * Drives the tax payroll category summary list. On initialisation, the controller creates a view
 * controller whose DoWork fetches the tax summary from the presentation payroll service. The view
 * controller builds its base from the parent's context and three entity types.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll.PayrollTaxes;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class TaxesPayrollCategoryController : PayrollCategoryBaseController
    {
        protected override void OnAfterInitializedController()
        {
            // The view controller is built after initialisation so that the parent's Context is
            // available to its constructor.
            _presentationController = new TaxesPayrollCategoryControllerView(this);
        }

        public new TaxesPayrollCategoryControllerView ViewController
        {
            get
            {
                // This cast holds because OnAfterInitializedController always stores a
                // TaxesPayrollCategoryControllerView.
                return (TaxesPayrollCategoryControllerView)base.ViewController;
            }
        }
    }

    public class TaxesPayrollCategoryControllerView : SimplePresentationController<IPresentationPayrollService, UITaxesPayrollCategorySummary, ITaxesPayrollCategorySummary>
    {
        private TaxesPayrollCategoryController parentController;

        internal TaxesPayrollCategoryControllerView(TaxesPayrollCategoryController parent) : base(parent.Context, new[] { typeof(ITaxPayrollCategory), typeof(IPayrollCategory), typeof(ITaxesPayrollCategorySummary) })
        {
            parentController = parent;
        }

        protected override void DoWork(System.ComponentModel.DoWorkEventArgs e)
        {
            // The summary becomes the background work's result, following the DoWork pattern.
            e.Result = ObjectService.GetTaxesPayrollCategorySummary();
        }

    }
}
