/*
 * Filters tax code searches by transaction side. None is the zero default.
 */
namespace VALNEVIK.Huxley.UI.API.Enums
{
    public enum TaxCodeSearchType
    {
        None,
        Sales,
        Purchases,
        Income,
        Expense,
    }
}
