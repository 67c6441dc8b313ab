/*
 * Declares how the account opening balances screen gets its container.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The account opening balances screen's context.</summary>
    public interface IBalancesAccountContext : IUIContext
    {
        /// <summary>
        /// The flag tells whether the conversion month is the first month of the financial year.
        /// </summary>
        IBalancesAccountContainer GetBalancesAccountContainer(bool conversionMonthIsTheStartMonthOfFinancialYear);
    }
}
