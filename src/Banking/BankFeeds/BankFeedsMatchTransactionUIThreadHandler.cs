/*
 * Keeps bank feed statement lines shown in the UI in step with background approval work. Each
 * operation takes the list of lines currently shown and finds the shown instance that corresponds
 * to a given line, by transaction id and also by journal line id when one is set. It passes the
 * change to a caller-supplied delegate that runs it on the UI thread. A lock-guarded list of
 * transaction ids records which lines are being approved. Other methods adjust a provider's
 * calculated balance when a line is approved or unapproved, and two helpers queue actions onto the
 * WPF application dispatcher.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VALNEVIK.Huxley.API.BankFeeds;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Banking;

    public class BankFeedsMatchTransactionUIThreadHandler : IBankFeedsMatchTransactionUIThreadHandler
    {
        /// <summary>
        /// Transaction ids of lines currently marked as approving; the add and remove methods
        /// change it only under approvalUILock and keep each id at most once.
        /// </summary>
        private List<int> _statementLineTransactionIdsBeingApproved = new List<int>();

        private object approvalUILock = new object();

        /// <summary>
        /// Serialises RecalculateBalancesByApprovedStatement calls, separately from approvalUILock,
        /// so balance work does not wait on tracking-list updates.
        /// </summary>
        private readonly object _recalculateLock = new object();

        public List<int> StatementLineTransactionIdsBeingApproved
        {
            // Recreates the list if it was set to null, so callers never receive null.
            get { return this._statementLineTransactionIdsBeingApproved ?? (this._statementLineTransactionIdsBeingApproved = new List<int>()); }
            set { this._statementLineTransactionIdsBeingApproved = value; }
        }

        public void RemoveMatchJournalLineUsingUIThread(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler)
        {
            if (bankFeedStatementLine == null)
            {
                return;
            }

            if (uiThreadHandler == null)
            {
                return;
            }

            if (datalist == null)
            {
                return;
            }

            // An empty datalist means there is no shown list to search, so the passed line itself
            // is changed; a non-empty list that lacks the line leaves everything unchanged.
            if (datalist.Any())
            {
                var foundItem = this.GetVisibleBankfeedStatementLine(datalist, bankFeedStatementLine);
                if (foundItem == null)
                {
                    return;
                }

                // Passes the method group, so the removal itself runs only when uiThreadHandler
                // invokes it.
                uiThreadHandler.Invoke(foundItem.RemoveMatchJournalLine);
            }
            else
            {
                uiThreadHandler.Invoke(bankFeedStatementLine.RemoveMatchJournalLine);
            }
        }

        public void UpdateMatchInfoUsingUIThread(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler, IBankFeedJournalLine approvedBankFeedJournalLine)
        {
            if (bankFeedStatementLine == null)
            {
                return;
            }

            if (uiThreadHandler == null)
            {
                return;
            }

            if (approvedBankFeedJournalLine == null)
            {
                return;
            }

            if (datalist == null)
            {
                return;
            }

            // Same lookup rule as RemoveMatchJournalLineUsingUIThread: search the shown list when
            // it has items, otherwise update the passed line.
            if (datalist.Any())
            {
                var currentLine = this.GetVisibleBankfeedStatementLine(datalist, bankFeedStatementLine);
                if (currentLine == null)
                {
                    return;
                }

                uiThreadHandler.Invoke(() => currentLine.UpdateMatchInfo(approvedBankFeedJournalLine));
            }
            else
            {
                uiThreadHandler.Invoke(() => bankFeedStatementLine.UpdateMatchInfo(approvedBankFeedJournalLine));
            }
        }

        public void SetApprovingStateUsingUIThread(UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler, bool isApproving)
        {
            if (bankFeedStatementLine == null)
            {
                return;
            }

            if (uiThreadHandler == null)
            {
                return;
            }

            // Copied into a local that the lambda captures, since the delegate may run after this
            // method returns.
            var approvingState = isApproving;

            uiThreadHandler.Invoke(() => bankFeedStatementLine.SetApprovingState(approvingState));
        }

        public void SetApprovingStateUsingUIThread(List<UIBankFeedStatementLine> dataList, Action<Action> uiThreadHandler, bool isApproving)
        {
            if (dataList == null)
            {
                return;
            }

            if (uiThreadHandler == null)
            {
                return;
            }

            var approvingState = isApproving;

            // A single UI-thread invocation updates every line in the list, rather than one
            // invocation per line.
            uiThreadHandler.Invoke(() =>
            {
                foreach (var bsLine in dataList)
                {
                    bsLine.SetApprovingState(approvingState);
                }
            });
        }

        public void GetVisibleStatementLineThenUpdateApproveState(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler, bool isApproving)
        {
            if (datalist == null)
            {
                return;
            }

            if (!datalist.Any())
            {
                return;
            }

            var foundItem = this.GetVisibleBankfeedStatementLine(datalist, bankFeedStatementLine);
            if (foundItem == null)
            {
                return;
            }

            var approvingState = isApproving;

            // The tracking list gets the passed line while the UI change goes to the shown
            // instance; both carry the same BankFeedTransactionId because the lookup matches on
            // it.
            if (isApproving)
            {
                this.AddToApprovingLinesTrackingList(bankFeedStatementLine);
            }
            else
            {
                this.RemoveFromApprovingLinesTrackingList(bankFeedStatementLine);
            }

            this.SetApprovingStateUsingUIThread(foundItem, uiThreadHandler, approvingState);
        }

        public UIBankFeedStatementLine GetVisibleBankfeedStatementLine(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine)
        {
            if (datalist == null)
            {
                return null;
            }

            if (bankFeedStatementLine == null)
            {
                return null;
            }

            var foundItem = bankFeedStatementLine.BusinessObject.JournalLine != null ? 
                datalist.FirstOrDefault(l => l.BankFeedTransactionId == bankFeedStatementLine.BankFeedTransactionId && l.BusinessObject.JournalLine?.JournalLineId == bankFeedStatementLine.BusinessObject.JournalLine.JournalLineId) : 
                datalist.FirstOrDefault(l => l.BankFeedTransactionId == bankFeedStatementLine.BankFeedTransactionId);

            return foundItem;
        }

        public void AddToApprovingLinesTrackingList(UIBankFeedStatementLine line)
        {
            if (line == null)
            {
                throw new ArgumentNullException("UIBankFeedStatementLine could not be null");
            }

            // The lock around the Contains check and the Add keeps the id unique even when
            // approvals on several threads add the same line.
            lock (this.approvalUILock)
            {
                if (line == null)
                {
                    return;
                }

                var bankFeedTransactionId = line.BankFeedTransactionId;
                if (!this.StatementLineTransactionIdsBeingApproved.Contains(bankFeedTransactionId))
                {
                    this.StatementLineTransactionIdsBeingApproved.Add(bankFeedTransactionId);
                }
            }
        }

        public void RemoveFromApprovingLinesTrackingList(UIBankFeedStatementLine line)
        {
            if (line == null)
            {
                throw new ArgumentNullException("UIBankFeedStatementLine could not be null");
            }

            lock (this.approvalUILock)
            {
                if (line == null)
                {
                    return;
                }

                var bankFeedTransactionId = line.BankFeedTransactionId;
                // Removing an id that is not tracked does nothing.
                if (this.StatementLineTransactionIdsBeingApproved.Contains(bankFeedTransactionId))
                {
                    this.StatementLineTransactionIdsBeingApproved.Remove(bankFeedTransactionId);
                }
            }
        }

        public void GetVisibleStatementLinesThenUpdateApproveState(IEnumerable<UIBankFeedStatementLine> datalist, IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines, Action<Action> uiThreadHandler, bool isApproving)
        {
            if (datalist == null)
            {
                return;
            }

            // Null comes back when bankFeedStatementLines is null or empty; both that and an empty
            // intersection end the call without changes.
            var foundItemList = this.GetVisibleBankfeedStatementLines(datalist, bankFeedStatementLines);
            if (foundItemList == null)
            {
                return;
            }

            if (!foundItemList.Any())
            {
                return;
            }

            var approvingState = isApproving;

            // Unlike the single-line version, the found shown instances themselves are tracked,
            // and each one gets its own UI-thread invocation.
            foreach (var foundItem in foundItemList)
            {
                if (isApproving)
                {
                    this.AddToApprovingLinesTrackingList(foundItem);
                }
                else
                {
                    this.RemoveFromApprovingLinesTrackingList(foundItem);
                }

                this.SetApprovingStateUsingUIThread(foundItem, uiThreadHandler, approvingState);
            }
        }

        public List<UIBankFeedStatementLine> GetVisibleBankfeedStatementLines(IEnumerable<UIBankFeedStatementLine> datalist, IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines)
        {
            if (datalist == null)
            {
                return null;
            }

            if (bankFeedStatementLines == null)
            {
                return null;
            }

            if (!bankFeedStatementLines.Any())
            {
                return null;
            }

            // Intersect compares by BankFeedTransactionId only, returns the shown instances from
            // datalist in their order and drops repeated ids. Two rows of one transaction with
            // different journal lines therefore give one result.
            var foundItems = datalist.Intersect(bankFeedStatementLines, new UIBankFeedStatementLineEqualityComparer());

            return foundItems.ToList();
        }

        public void RecalculateBalancesByApprovedStatement(UIAccountLookup account, IUIBankFeedStatementLine approvedLine, IBankFeedJournalLine approvedJournalLine, IRecalculateBalanceProvider provider, Action<Action> invokeUi)
        {
            if (approvedJournalLine == null)
            {
                return;
            }

            // The lock covers the checks and the dispatch through invokeUi; the balance change
            // itself happens inside the delegate when invokeUi runs it.
            lock (this._recalculateLock)
            {
                if (provider.IsBankClosingBalanceUnavailable)
                {
                    return;
                }

                var journalLine = approvedJournalLine.JournalLine;
                // A journal dated after the bank balance date does not count toward that balance.
                // A null journal date becomes DateTime.MinValue and always passes; a null
                // BankBalanceDate becomes MinValue, so any dated journal is skipped.
                if (journalLine.JournalParent.DateOccurred.GetValueOrDefault().Date > provider.BankBalanceDate.GetValueOrDefault().Date)
                {
                    return;
                }

                // For credit card and expense-type accounts the sign is reversed: a credit lowers
                // the balance and a debit raises it. Example: balance 500 and a credit line with
                // journal amount 100 give 400 here, but 600 for other account types.
                if (account.AccountType == AccountType.CreditCard
                    || account.AccountType == AccountType.OperatingExpense
                    || account.AccountType == AccountType.CostOfSales
                    || account.AccountType == AccountType.Expense)
                {
                    if (approvedLine.IsCredit)
                    {
                        // subtract
                        invokeUi.Invoke(() => provider.CalculatedBalance = provider.CalculatedBalance - journalLine.Amount.Value);
                    }

                    if (!approvedLine.IsCredit)
                    {
                        // add
                        invokeUi.Invoke(() => provider.CalculatedBalance = provider.CalculatedBalance + journalLine.Amount.Value);
                    }
                    return;
                }

                if (approvedLine.IsCredit)
                {
                    // add
                    invokeUi.Invoke(() => provider.CalculatedBalance = provider.CalculatedBalance + journalLine.Amount.Value);
                }

                if (!approvedLine.IsCredit)
                {
                    // subtract
                    invokeUi.Invoke(() => provider.CalculatedBalance = provider.CalculatedBalance - journalLine.Amount.Value);
                }
            }
        }

        /// <summary>
        /// Reverses the effect of an approval using the line's Deposit for credits and Withdrawal
        /// for debits instead of the journal amount, counting missing values as 0. It changes
        /// CalculatedBalance directly, without a UI delegate or lock, so it runs on the caller's
        /// thread.
        /// </summary>
        public void RecalculateBalancesByUnapprovedStatement(UIAccountLookup account, IUIBankFeedStatementLine unapprovedLine, IRecalculateBalanceProvider provider)
        {
            if (provider.IsBankClosingBalanceUnavailable)
            {
                return;
            }

            // Uses the line's MatchedDate for the same cut-off as the approval path.
            if (unapprovedLine.MatchedDate.GetValueOrDefault().Date > provider.BankBalanceDate.GetValueOrDefault().Date)
            {
                return;
            }

            if (account.AccountType == AccountType.CreditCard
                || account.AccountType == AccountType.OperatingExpense
                || account.AccountType == AccountType.CostOfSales
                || account.AccountType == AccountType.Expense)
            {
                // For credit card and expense-type accounts, a credit adds the deposit back and a
                // debit subtracts the withdrawal, the opposite of the approval change. Example:
                // balance 400 and a credit with deposit 100 give 500.
                if (unapprovedLine.IsCredit)
                {
                    // add
                    provider.CalculatedBalance = provider.CalculatedBalance + unapprovedLine.Deposit.GetValueOrDefault();
                }

                if (!unapprovedLine.IsCredit)
                {
                    // subtract
                    provider.CalculatedBalance = provider.CalculatedBalance - unapprovedLine.Withdrawal.GetValueOrDefault();
                }
                return;
            }

            // Other account types: a credit subtracts the deposit and a debit adds the withdrawal
            // back.
            if (unapprovedLine.IsCredit)
            {
                // subtract
                provider.CalculatedBalance = provider.CalculatedBalance - unapprovedLine.Deposit.GetValueOrDefault();
            }

            if (!unapprovedLine.IsCredit)
            {
                // add
                provider.CalculatedBalance = provider.CalculatedBalance + unapprovedLine.Withdrawal.GetValueOrDefault();
            }
        }

        /// <summary>
        /// The returned task finishes once the action is queued with BeginInvoke, not when
        /// booleanAction runs on the dispatcher thread; value is captured so the later call sees
        /// it.
        /// </summary>
        public Task InvokeBoolAction(Action<bool> booleanAction, bool value)
        {
            return Task.Factory.StartNew(
                () =>
                {
                    System.Windows.Application
                        .Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            (Action)(() =>
                            {
                                booleanAction(value);
                            }));
                });
        }

        /// <summary>
        /// Queues methodToSetTheControls on the application dispatcher at normal priority from a
        /// new task; as with InvokeBoolAction, awaiting the task does not wait for the action to
        /// run.
        /// </summary>
        public Task InvokeAction(Action methodToSetTheControls)
        {
            return Task.Factory.StartNew(
                () =>
                {
                    System.Windows.Application
                        .Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            (Action)(methodToSetTheControls));
                });
        }
    }
}
