/*
 * Builds category choices as pairs of STPCategory and display text for a product profile and a
 * payroll category type. The contribution basis is optional and defaults to null. A separate
 * method builds the list for phase 2. The helper also checks phase 2 registration from a UI
 * context and tests whether a category is an ETP category.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public interface IStpCategoryUiHelper
	{
		IEnumerable<KeyValuePair<STPCategory, string>> GetStpCategoryList(IUIProductProfile productProfile, PayrollCategoryType pcType,
													  SuperannuationContributionBasis? contributionBasis = null);

		IEnumerable<KeyValuePair<STPCategory, string>> GetStp2CategoryList(IUIProductProfile productProfile, PayrollCategoryType pcType,
													  SuperannuationContributionBasis? contributionBasis = null);

		bool IsRegisteredForStpPhase2(IUIContext context);

		bool IsEtpPayrollCategory(STPCategory stpCategory);
	}
}
