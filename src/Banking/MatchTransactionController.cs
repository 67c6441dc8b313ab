/*
 * Supplies the unreconciled journal lines that a bank statement line can be matched against. The
 * account and the statement line come from EntInfo.Parameters, which must hold exactly three
 * entries. The journal line list is built on first access and then cached. Building it queries
 * unreconciled transactions for the account from a date stored in the session. It keeps only lines
 * of posted transactions that belong to this account and have no reconciled date. It then drops
 * cleared lines and places each amount in the deposit or withdrawal column.
 */
using System;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Base.Interfaces;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class MatchTransactionController : BaseController
    {
        /// <summary>
        /// Null until JournalTransactionLineList is first read. It is never reset, so later
        /// parameter changes are not reflected.
        /// </summary>
        private BindingList<UIJournalTransactionLine> _journalTransactionLineList;

        #region Properties

        public UIAccount Account
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    // Any parameter count other than exactly three yields null; the third entry is
                    // not read here.
                    if (EntInfo.Parameters.Count() == 3)
                    {
                        if (EntInfo.Parameters[0] is UIAccount)
                        {
                            return (UIAccount)EntInfo.Parameters[0];
                        }
                    }
                }

                return null;
            }
        }

        public UIBankStatementLine bankStatementLine
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() == 3)
                    {
                        if (EntInfo.Parameters[1] is UIBankStatementLine)
                        {
                            return (UIBankStatementLine)EntInfo.Parameters[1];
                        }
                    }
                }

                return null;
            }
        }

        public BindingList<UIJournalTransactionLine> JournalTransactionLineList
        {
            // Later reads return the same BindingList instance, so edits made through bound UI
            // stay on these line objects.
            get { return _journalTransactionLineList ?? (_journalTransactionLineList = GetJournalTransactionLineItems()); }
        }

        private IIntJournalService ObjectService
        {
            // A new service instance is requested from Context on every access.
            get { return Context.CreateService<IIntJournalService>(false); }
        }

        #endregion

        #region methods
        public BindingList<UIJournalTransactionLine> GetJournalTransactionLineItems()
        {
            var ubl = new BindingList<UIJournalTransactionLine>();
            UIJournalTransactionLineList lines = null;

            // The date comes from the session under this key, with the client's current time
            // passed as the default.
            var earliestStatementLineDate = (SessionStore.GetDateTime(StoreKeys.UnmodifiedStatementLineTransactionDate,DateUtility.NowForClient()));

            // Account must be non-null here. The filters on the flattened lines are needed because
            // a transaction can contain lines for other accounts, or lines that are already
            // reconciled.
            lines = new UIJournalTransactionLineList(ObjectService.FindUnreconciledTransactions(Account.Id, earliestStatementLineDate)
                                .Where(t => t.IsPostedToAccounts)
                                .SelectMany(jt => jt.JournalLines)
                                            .Where(jl => !jl.ReconciledDate.HasValue && jl.AccountId == Account.Id));

            if (lines.Count > 0)
            {
                lines.SetContext(Context);

                foreach (UIJournalTransactionLine transLine in lines)
                {
                    // Cleared lines are left out of the returned list.
                    if (!transLine.Cleared)
                    {
                        // For credit card accounts the mapping is reversed: a line that IsDeposit
                        // reports as a deposit is shown as a withdrawal.
                        if (Account.SubType == SubAccountType.CreditCardAccount)
                        {
                            if (IsDeposit(transLine))
                            {
                                transLine.WithdrawalAmount = transLine.Amount;
                            }
                            else
                            {
                                transLine.DepositAmount = transLine.Amount;
                            }
                        }
                        else
                        {
                            if (IsDeposit(transLine))
                            {
                                transLine.DepositAmount = transLine.Amount;
                            }
                            else
                            {
                                transLine.WithdrawalAmount = transLine.Amount;
                            }
                        }

                        if (string.IsNullOrEmpty(transLine.Description))
                        {
                            // An empty line description falls back to the parent transaction's
                            // description.
                            transLine.Description = transLine.JournalParent.Description;
                        }

                        ubl.Add(transLine);
                    }
                }
            }

            return ubl;
        }

        /// <summary>
        /// True when the line is on the same side as its own account's IsCredit flag. For example,
        /// a debit account with a debit line gives true, while a credit account with a debit line
        /// gives false.
        /// </summary>
        private bool IsDeposit(UIJournalTransactionLine line)
        {
            return line.Account.IsCredit && line.IsCredit || !line.Account.IsCredit && !line.IsCredit;
        }

        #endregion
    }
}
