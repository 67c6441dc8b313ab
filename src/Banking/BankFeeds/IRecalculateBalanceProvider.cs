/*
 * Exposes the calculated balance, whether the bank closing balance is unavailable, and the bank
 * balance date.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public interface IRecalculateBalanceProvider
    {
        decimal? CalculatedBalance { get; set; }
        bool IsBankClosingBalanceUnavailable { get; }
        DateTime? BankBalanceDate { get; }
    }
}
