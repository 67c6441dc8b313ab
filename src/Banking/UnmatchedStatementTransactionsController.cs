/*
 * Wraps a five-slot positional parameter array for a screen of bank statement lines: slot 0 holds
 * an account, 1 the statement lines, 2 the last reconciled date, 3 a string callback and 4 a flag
 * for showing the connect option. Every accessor checks that the array exists, has exactly five
 * entries and holds the expected type in its slot; otherwise it returns null or false, or does
 * nothing. Matching sets a line's Matched flag, which the unmatched list, matched count and
 * confirmation check read on their next access. Clearing marks a journal line and saves its parent
 * journal through the journal service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Extensions;
using AccountType = VALNEVIK.Huxley.API.Entities.SubAccountType;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class UnmatchedStatementTransactionsController : BaseController
    {
        public UIAccount Account
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() == 5)
                    {
                        if (EntInfo.Parameters[0] is UIAccount)
                        {
                            return (UIAccount) EntInfo.Parameters[0];
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Cache filled only by the BankStatementLinesList getter; MatchBankStatementLine iterates
        /// this field directly, so it holds the lines only once that getter has been read.
        /// </summary>
        private IEnumerable<UIBankStatementLine> _bankStatementLinesList { get; set; }

        public IEnumerable<UIBankStatementLine> BankStatementLinesList
        {
            get
            {
                // While the parameters don't qualify, the cache stays null and the check repeats
                // on each read.
                if (_bankStatementLinesList == null)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if (EntInfo.Parameters.Count() == 5)
                        {
                            if (EntInfo.Parameters[1] is IEnumerable<UIBankStatementLine>)
                            {
                                _bankStatementLinesList = (IEnumerable<UIBankStatementLine>) EntInfo.Parameters[1];
                            }
                        }
                    }
                }
                return _bankStatementLinesList;
            }
        }

        public DateTime? LastReconciledDate
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Count() == 5)
                    {
                        // A boxed DateTime passes this test; a null slot does not, which gives
                        // null through the fallback anyway.
                        if (EntInfo.Parameters[2] is DateTime?)
                        {
                            return (DateTime?) EntInfo.Parameters[2];
                        }
                    }
                }
                return null;
            }
        }

        public BindingList<UIBankStatementLine> BankStatementLinesUnMatchedList
        {
            get
            {
                // A fresh list is built on each read, so changes to the returned list itself are
                // not kept. For example, lines with Matched false, true, false give a two-item
                // list.
                var bankStatementLinesContext = new BindingList<UIBankStatementLine>();
                BankStatementLinesList.Where(y => y.Matched == false).ForEach(bankStatementLinesContext.Add);
                return bankStatementLinesContext;
            }
        }

        public int BankStatementLinesMatched
        {
            get
            {
                return BankStatementLinesList.Count(x=>x.Matched ==  true);
            }
        }

        public void MatchBankStatementLine(UIBankStatementLine currentlySelectedLine)
        {
            // Every element equal to the given line is flagged; if none is, nothing changes.
            foreach (var bankStatementLine in _bankStatementLinesList)
            {
                if (bankStatementLine == currentlySelectedLine)
                {
                    bankStatementLine.Matched = true;
                }
            }
            return;
        }

        public bool ClearForReconciliation(UIJournalTransactionLine transactionLineToBeCleared)
        {
            if(transactionLineToBeCleared != null)
            {
                transactionLineToBeCleared.Cleared = true;
                // The whole parent journal goes to the service in a one-item list, not the line
                // alone; a null line returns false without any change.
                var listToSaveToStatement = new List<IJournalTransaction>();
                listToSaveToStatement.Add(transactionLineToBeCleared.JournalParent.BusinessObject);
                Context.CreateService<IJournalService>(false).UpdateJournalLinesClearStatus((listToSaveToStatement));
                return true;
            }
            return false;
        }

        public UIAccount GetFirstBankOrCreditCardAccount(AccountListType accountListType)
        {
            UIAccount account = null;
            using (var lookupController = ConstructController<AccountLookupController>())
            {
                if (lookupController != null)
                {
                    lookupController.AccListType = accountListType;
                    // Bank accounts come first, and credit card accounts are tried only when no
                    // active bank account is found. Inactive accounts are excluded from both, and
                    // null is returned when neither exists.
                    var defaultAccount =
                        lookupController.GetDefaultAccount(
                            a => a.SubType == AccountType.Bank && (!a.IsInactiveAccount));
                    if(defaultAccount == null)
                    {
                        defaultAccount =
                            lookupController.GetDefaultAccount(
                                a => a.SubType == AccountType.CreditCard && (!a.IsInactiveAccount));
                    }
                    account = defaultAccount;
                }
            }
            return account;
        }

        public bool CanDisplayConfirmationMessage(bool hideTheConfirmationMessage)
        {
            // With 5 lines, 3 matched and hide false this is true; once all 5 are matched, or hide
            // is true, it is false.
            return (BankStatementLinesMatched < BankStatementLinesList.Count()) && (hideTheConfirmationMessage == false);
        }

        public void ConnectBankAccount(string onlineAction)
        {
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() == 5)
                {
                    if (EntInfo.Parameters[3] is Action<string>)
                    {
                        (EntInfo.Parameters[3] as Action<string>).Invoke(onlineAction);
                    }
                }
            }
        }

        public bool IsShowConnectBankAccount()
        {
            if (EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters.Count() == 5)
                {
                    // Only a boxed bool in slot 4 counts; any other value gives false.
                    if (EntInfo.Parameters[4] is bool)
                    {
                        return (bool)EntInfo.Parameters[4];
                    }
                }
            }
            return false;
        }
    }
}
