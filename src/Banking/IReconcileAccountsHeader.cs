/*
 * Header state for reconciling an account: the account and its display text, the reconciled and
 * statement dates, the entered and calculated balances, the out-of-balance amount, and whether
 * reconcile or unreconcile is allowed.
 */
using System;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public interface IReconcileAccountsHeader
    {
        int? LastUsedAccountId { get; set; }
        string AccountText { get; }
        string AccountName { get; }
        UIAccount Account { get; set; }
        DateTime? LastReconciledDate { get; set; }
        DateTime? BankStatementDate { get; set; }
        decimal? NewStatementBalance { get; set; }
        decimal? CalculatedStatementBalance { get; set; }
        decimal? OutOfBalance { get; set; }
        bool CanReconcile { get; }
        bool CanUnreconcile { get; }
    }
}
