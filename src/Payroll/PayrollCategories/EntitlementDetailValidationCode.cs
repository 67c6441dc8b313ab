/*
 * Entitlement detail validation: OK, one of two lists empty, or both empty.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.PayrollCategories
{
	public enum EntitlementDetailValidationCode
	{
		ValidationOk,
		LinkedWagesCategoryIdsIsEmpty,
		ExemptPayrollCategoriesIsEmpty,
		LinkedWagesCategoryIdsAndExemptPayrollCategoriesBothEmpty
	}
}
