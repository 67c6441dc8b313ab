/*
 * Strips a fixed set of final-pay wage categories from an exemption list and sorts what remains.
 * Assigning DataRecord clones the incoming list and filters and sorts the clone in the same step,
 * so the getter always returns prepared data and the caller's object is left alone.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public class ExpenseExemptionsController : BaseController
	{
		public UIExemptPayrollCategoryList DataRecord
		{
			get { return _dataRecord; }
			set
			{
				// A null value throws here, because Clone is called on it before anything else
				// runs.
				_dataRecord = value.Clone();
				PreparePayrollCategoryList();
			}
		}

		private UIExemptPayrollCategoryList _dataRecord;

        private readonly string[] _finalPayPayrollCategories = new[]{ "FP: Unused AL - A (R)", "FP: AL Loading Lump Sum A (R)", "FP: Unused AL - ULT", "FP: AL Loading - ULT",
                                                                        "FP: Unused LSL - Lump Sum B", "FP: Unused LSL - Lump Sum A (R)","FP: Unused LSL - Lump Sum A (T)","FP: Unused LSL - ULT" };
                                                                        
		private void PreparePayrollCategoryList()
		{
			// A category is dropped only when its type is "Wages" and its description is in the
			// final-pay list. Survivors are ordered by Description, and ties are broken by
			// TypeDescription.
			_dataRecord.ExemptList = ( from exemptPayrollCategory in _dataRecord.ExemptList
				where !IsFinalPayCategory(exemptPayrollCategory)
				orderby exemptPayrollCategory.Description, exemptPayrollCategory.TypeDescription
				select exemptPayrollCategory ).ToList();
		}

		private bool IsFinalPayCategory(UIExemptPayrollCategory exemptPayrollCategory)
		{
			// Both tests must pass, so a non-wage category that shares a final-pay name is still
			// kept.
			return exemptPayrollCategory.TypeDescription == "Wages" && _finalPayPayrollCategories.Contains(exemptPayrollCategory.Description);
		}
	}
}
