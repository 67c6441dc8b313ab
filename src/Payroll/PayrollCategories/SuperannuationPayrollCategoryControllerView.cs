/*
 * Loads the summary list of all superannuation payroll categories for display. It is built only by
 * a SuperannuationPayrollCategoryController and shares that parent's context. It hands its base
 * class the superannuation category interfaces and the summary interface. The work routine places
 * the payroll service's summary result on the event args, where the base class picks it up.
 */
using System.ComponentModel;

using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API;

using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;
using VALNEVIK.Huxley.UI.Controllers;

using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public class SuperannuationPayrollCategoryControllerView : SimplePresentationController<
		IPresentationPayrollService,
		UISuperannuationPayrollCategorySummary,
		ISuperannuationPayrollCategorySummary>
	{
		#region Construction/Finalisation

		private SuperannuationPayrollCategoryController parentController;
		/// <summary>
		/// constructor/
		/// </summary>
		/// <param name="parent"></param>
		internal SuperannuationPayrollCategoryControllerView(SuperannuationPayrollCategoryController parent)
			: base(parent.Context, new[]{typeof(ISuperannuationPayrollCategory), 
				typeof(ISuperannuationExpensePayrollCategory), 
				typeof(ISuperannuationDeductionPayrollCategory), 
				typeof(ISuperannuationDeductionAfterTaxPayrollCategory), 
				typeof(ISuperannuationDeductionBeforeTaxPayrollCategory), 
				typeof(IPayrollCategory), 
				typeof(ISuperannuationPayrollCategorySummary)})
		{
			// The parent is kept so this view stays tied to the controller that created it.
			this.parentController = parent;
		}

		#endregion Construction/Finalisation

		#region PresentationController<IPresentationPayrollService,UISuperannuationPayrollCategorySummary,ISuperannuationPayrollCategorySummary> Members

		/// <summary>
		/// Method to get all superannuation payroll category summaries
		/// </summary>
		/// <param name="e"></param>
		protected override void DoWork(DoWorkEventArgs e)
		{
			// The result is returned through e.Result rather than a return value, following the
			// DoWorkEventArgs pattern.
			e.Result = ObjectService.GetSuperannuationPayrollCategorySummary();
		}

		#endregion PresentationController<IPresentationPayrollService,UISuperannuationPayrollCategorySummary,ISuperannuationPayrollCategorySummary> Members
	}
}
