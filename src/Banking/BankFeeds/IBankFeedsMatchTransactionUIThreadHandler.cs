/*
 * Contract for changing the match and approving state of bank feed statement lines, with each UI
 * change routed through a supplied Action<Action> dispatcher. It also tracks which lines and
 * transaction ids are being approved. It recalculates account balances through an
 * IRecalculateBalanceProvider when a line is approved or unapproved.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    public interface IBankFeedsMatchTransactionUIThreadHandler
    {
        /// <summary>
        /// Uses the approved journal line to update the match info of the matching line in
        /// datalist.
        /// </summary>
        void UpdateMatchInfoUsingUIThread(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine,
            Action<Action> uiThreadHandler, IBankFeedJournalLine approvedBankFeedJournalLine);

        void SetApprovingStateUsingUIThread(UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler, bool state);

        void RemoveMatchJournalLineUsingUIThread(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine,
            Action<Action> uiThreadHandler);

        /// <summary>
        /// Overload that applies one approving state to a whole list of lines.
        /// </summary>
        void SetApprovingStateUsingUIThread(List<UIBankFeedStatementLine> dataList, Action<Action> uiThreadHandler, bool state);
        void GetVisibleStatementLineThenUpdateApproveState(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine, Action<Action> uiThreadHandler, bool value = false);
        /// <summary>
        /// Returns the entry in datalist that corresponds to the given statement line.
        /// </summary>
        UIBankFeedStatementLine GetVisibleBankfeedStatementLine(IEnumerable<UIBankFeedStatementLine> datalist, UIBankFeedStatementLine bankFeedStatementLine);
        void AddToApprovingLinesTrackingList(UIBankFeedStatementLine line);
        void RemoveFromApprovingLinesTrackingList(UIBankFeedStatementLine line);
        void GetVisibleStatementLinesThenUpdateApproveState(IEnumerable<UIBankFeedStatementLine> datalist, IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines,
            Action<Action> uiThreadHandler, bool value);
        /// <summary>
        /// Holds the ids of statement line transactions that are currently being approved.
        /// </summary>
        List<int> StatementLineTransactionIdsBeingApproved { get; set; }

        /// <summary>
        /// Balances after an approval take both the statement line and the approved journal line,
        /// and the change is pushed through invokeUi.
        /// </summary>
        void RecalculateBalancesByApprovedStatement(UIAccountLookup account, IUIBankFeedStatementLine approvedLine, IBankFeedJournalLine approvedJournalLine,
            IRecalculateBalanceProvider provider, Action<Action> invokeUi);

        void RecalculateBalancesByUnapprovedStatement(UIAccountLookup account, IUIBankFeedStatementLine unapprovedLine, IRecalculateBalanceProvider provider);
        /// <summary>
        /// Both invokers return a Task, so callers can await the UI change.
        /// </summary>
        System.Threading.Tasks.Task InvokeBoolAction(Action<bool> booleanAction, bool value);
        System.Threading.Tasks.Task InvokeAction(Action methodToSetTheControls);
    }
}
