/*
 * Background loader for the wages payroll category list. It fetches every wages category summary
 * and removes the eight final pay categories by exact description. Only when the parent controller
 * reports STP Phase 2 registration and the file is online, it appends the voluntary final pay ones
 * again: the two annual leave ULT categories, plus the LSL ULT category when the parent's LSL flag
 * is on. The outcome is handed back through e.Result.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
    public class WagesPayrollCategoryControllerView : SimplePresentationController<IPresentationPayrollService, UIWagesPayrollCategorySummary, IWagesPayrollCategorySummary>
    {
        private WagesPayrollCategoryController _parentController;
        
        /// <summary>
        /// Matched by exact description through string equality, so case and spacing must agree
        /// with the stored names. It includes the three names that GetFinalPayrollCategories can
        /// add back.
        /// </summary>
        private readonly string[] FinalPayPayrollCategories = new string[]
        {
            "FP: Unused AL - A (R)", 
            "FP: AL Loading Lump Sum A (R)",
            "FP: Unused AL - ULT",
            "FP: AL Loading - ULT",
            "FP: Unused LSL - Lump Sum B",
            "FP: Unused LSL - Lump Sum A (R)", 
            "FP: Unused LSL - Lump Sum A (T)",
            "FP: Unused LSL - ULT"
        };

        /// <summary>
        /// Both names are also in FinalPayPayrollCategories, so they are first removed and then
        /// re-added at the end of the list.
        /// </summary>
        private readonly string[] _voluntaryUnusedAnnualLeaveFinalPayCategoryNames = new[]
                                                                                     {
                                                                                         "FP: Unused AL - ULT",
                                                                                         "FP: AL Loading - ULT"
                                                                                     };

        internal WagesPayrollCategoryControllerView(WagesPayrollCategoryController parent) :
            base(parent.Context, new[] { typeof(Huxley.API.Entities.PayrollAU.IWagesPayrollCategory), typeof(Huxley.API.Entities.PayrollAU.IPayrollCategory), typeof(IWagesPayrollCategorySummary) })
        {
            _parentController = parent;
        }

		protected override void DoWork(DoWorkEventArgs e)
		{
		    var payrollCategorySummaries = ObjectService.GetWagesPayrollCategorySummary();
            // Except is a set operation, so duplicate summaries that compare equal are also
            // collapsed. The query is deferred and only runs when e.Result is enumerated.
            var payrollCategories = payrollCategorySummaries.Except(payrollCategorySummaries.Where(p => FinalPayPayrollCategories.Contains(p.Description)));

            // Both conditions must hold; an offline file, or one not registered for Phase 2, gets
            // the list with no final pay categories at all.
            if (_parentController.IsRegisterForStpPhase2 && Context.IsOnlineFile)
            {
                // The re-added categories follow all the others. For example, with the LSL flag
                // off, a source holding "FP: Unused AL - ULT" and "FP: Unused LSL - ULT" returns
                // the ordinary categories and then only the AL one.
                e.Result = payrollCategories.Concat(GetFinalPayrollCategories(payrollCategorySummaries));
            }
            else
            {
                e.Result = payrollCategories;
            }
		}

        private IEnumerable<IWagesPayrollCategorySummary> GetFinalPayrollCategories(IEnumerable<IWagesPayrollCategorySummary> payrollCategories)
        {
            var finalPayPayrollCategories = new List<IWagesPayrollCategorySummary>();
            // Where keeps every match, so repeated descriptions all come back, while the LSL
            // lookup below takes only the first match.
            var voluntaryUnusedPayrollCategories = payrollCategories.Where(p => _voluntaryUnusedAnnualLeaveFinalPayCategoryNames.Contains(p.Description));
            finalPayPayrollCategories.AddRange(voluntaryUnusedPayrollCategories);

            if (_parentController.IsArlPayrollFinalPayLSLEnabled)
            {
                // FirstOrDefault gives null when no summary has this description. Nothing is
                // added in that case.
                var voluntaryUnusedLongServiceLeaveFinalPayCategory = payrollCategories.FirstOrDefault(p => p.Description == "FP: Unused LSL - ULT");
                if (voluntaryUnusedLongServiceLeaveFinalPayCategory != null)
                    finalPayPayrollCategories.Add(voluntaryUnusedLongServiceLeaveFinalPayCategory);
            }

            // Order: annual leave entries in source order, then the LSL entry if it was found.
            return finalPayPayrollCategories;
        }
    }
}
