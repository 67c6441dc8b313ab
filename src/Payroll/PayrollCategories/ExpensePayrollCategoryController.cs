/*
 * Pairs an expense payroll category list controller with a view controller that loads the expense
 * category summary. The outer controller builds the view during initialisation and exposes it
 * through a typed ViewController cast. The view is built from the parent's context and three
 * entity types, and its background work stores the service's expense summary in the work result.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.Presentation.API;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class ExpensePayrollCategoryController : PayrollCategoryBaseController
    {
        protected override void OnAfterInitializedController()
        {
            _presentationController = new ExpensePayrollCategoryControllerView(this);
        }

        /// <summary>
        /// An explicit cast, so it throws InvalidCastException if the base view is not the expense
        /// view created during initialisation.
        /// </summary>
        public ExpensePayrollCategoryControllerView ViewController => (ExpensePayrollCategoryControllerView)base.ViewController;
    }

    public class ExpensePayrollCategoryControllerView : SimplePresentationController<IPresentationPayrollService, UIExpensePayrollCategorySummary, IExpensePayrollCategorySummary>
    {
        private ExpensePayrollCategoryController parentController;

        internal ExpensePayrollCategoryControllerView(ExpensePayrollCategoryController parent) :
            base(parent.Context, new[] { typeof(IExpensePayrollCategory),
                                                            typeof(IPayrollCategory),
                                                            typeof(IExpensePayrollCategorySummary)})
        {
            parentController = parent;
        }

        protected override void DoWork(DoWorkEventArgs e)
        {
            e.Result = this.ObjectService.GetExpensePayrollCategorySummary();
        }
    }
}
