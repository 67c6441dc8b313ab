/*
 * Reasons a migration check can fail, including a combined currency-and-features case.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Migrator
{
	public enum CheckFailReason
	{
		Unknown,
		MultiCurrencyMigrationDisabled,
		MismatchedCurrencyCodes,
		UnsupportedFeatures,
		MismatchedCurrencyCodesAndUnsupportedFeatures
	}
}
