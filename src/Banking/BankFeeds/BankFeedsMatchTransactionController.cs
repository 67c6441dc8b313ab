/*
 * Drives the bank-feed transaction matching screen for one selected account. A background load
 * asks the context for that account's bank lines, journal matches, rule proposals and balances,
 * then turns them into grid rows for the chosen view: current, approved or hidden. Balance values
 * are written to fields during the load, and their change notifications are raised together in
 * WorkCompleted. Approvals mark the rows first, run on the background queue, go to the context,
 * and then update rows, the approving-lines tracking list and balances through the UI thread
 * handler. Unapproval, hiding, rule proposals, new-feed messages and the authenticated feed update
 * all act on the same DataList and filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.OAuth;
using VALNEVIK.Huxley.Utilities.Win32;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Utilities;
using VALNEVIK.Huxley.UI.Controllers.Authorisation.ARLive;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds
{
    /// <summary>
    /// Controller for the match-transactions grid. It passes itself as the
    /// IRecalculateBalanceProvider when the UI thread handler recalculates balances, so the handler
    /// writes back through CalculatedBalance and the other balance members here.
    /// </summary>
    public class BankFeedsMatchTransactionController : BaseControllerBusinessObject<IBankFeedStatementLine, UIBankFeedStatementLine>,
        IRecalculateBalanceProvider
    {
        /// <summary>
        /// Cached after every data load in OnAfterDataListLoaded and only read back by
        /// HasUnassociatedAccount, so it can be stale between loads.
        /// </summary>
        private bool _hasUnassociatedAccounts;
        /// <summary>
        /// Kept so that Cleanup can unsubscribe from the updater's events and cancel it. Each
        /// UpdateBankFeeds call replaces it with a new updater.
        /// </summary>
        private BankFeedsUpdater _updater;
        /// <summary>
        /// Rules the server reports as applied for the loaded account. Set in GetDataObjectList
        /// only when bank lines exist, extended by AddAppliedRules, and searched by
        /// CalcRuleTooltip.
        /// </summary>
        private IEnumerable<IBankFeedRule> _appliedTransactionRules;
        /// <summary>
        /// Lets a queue be injected. The default constructor chains here with a queue built from
        /// ThreadQueueSize.
        /// </summary>
        internal BankFeedsMatchTransactionController(IBackgroundQueue backgroundQueue)
        {
            _backgroundQueue = backgroundQueue;
        }

        /// <summary>
        /// Data loads run on a background worker. Fields filled during GetDataObjectList are
        /// therefore published later, in WorkCompleted, instead of through property setters.
        /// </summary>
        public BankFeedsMatchTransactionController()
            : this(new BackgroundQueue(ThreadQueueSize))
        {
            NewFeedInfo = null;
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// Casts the base context. Any other context type makes every member that touches Context
        /// throw InvalidCastException.
        /// </summary>
        public IBankFeedsMatchTransactionContext Context
        {
            get { return (IBankFeedsMatchTransactionContext) base.Context; }
        }

        /// <summary>
        /// Maps account id to the number of new transactions from the last feed request.
        /// NewFeedInfoMessage reads it for the selected account only.
        /// </summary>
        internal Dictionary<int, int> NewFeedInfo { get; set; }


        private const int ThreadQueueSize = 1;
        private IBackgroundQueue _backgroundQueue;

        private UIBankFeedsMatchTransactionFilter _bankFeedsMatchTransactionFilter;
        /// <summary>
        /// Created lazily and set up before its UIPropertyChanged handler is attached, so that
        /// change events fire only once the model is ready. A filter assigned through the setter
        /// gets no handler, and its changes will not trigger a repopulate.
        /// </summary>
        public UIBankFeedsMatchTransactionFilter BankFeedsMatchTransactionFilter
        {
            get
            {
                if (_bankFeedsMatchTransactionFilter == null)
                {
                    _bankFeedsMatchTransactionFilter = new UIBankFeedsMatchTransactionFilter();
                    SetupUIModel(_bankFeedsMatchTransactionFilter);
                    _bankFeedsMatchTransactionFilter.UIPropertyChanged += BankFeedsMatchTransactionFilter_UIPropertyChanged;
                }
                return _bankFeedsMatchTransactionFilter;
            }
            set { _bankFeedsMatchTransactionFilter = value; }
        }

        /// <summary>
        /// Every property change on the filter, such as account, dates or view type, repopulates
        /// the grid.
        /// </summary>
        private void BankFeedsMatchTransactionFilter_UIPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // the PropertyChanged event is also raised when the ResetData is called,
            // that way when the user changes the Filter Option through view, 
            // "ResetData" is done a second time, so no need to call base.Reset()

            ResetData(repopulateOnly: true);
        }

        public bool IsBankClosingBalanceUnavailable
        {
            get { return _isBankClosingBalanceUnavailable; }
            // GetDataObjectList writes the backing field directly, because it runs on the
            // background worker; the notification is raised later by InvokePropertyChanges.
            private set
            {
                _isBankClosingBalanceUnavailable = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsBankClosingBalanceUnavailable));
            }
        }

        /// <summary>
        /// Formats with "C2" in the current culture, so 1234.5 shows as a currency value with two
        /// decimals, such as 1,234.50 with the local symbol. A missing balance shows
        /// BalanceUnvalaibleText.
        /// </summary>
        public string BankClosingBalanceText
        {
            get
            {
                return BankClosingBalance.HasValue
                    ? BankClosingBalance.Value.ToString("C2")
                    : BalanceUnvalaibleText;
            }
        }

        /// <summary>
        /// Every dependent display property is notified, because the text, colour and both
        /// out-of-balance values are all derived from this value.
        /// </summary>
        private decimal? BankClosingBalance
        {
            get { return _bankClosingBalance; }
            set
            {
                _bankClosingBalance = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankClosingBalanceText));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankClosingBalanceForeColor));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceText));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceForeColor));
            }
        }

        /// <summary>
        /// Shows the date only when both the balance and the date are known. A date with no balance
        /// still shows the dashes, which matches how Reconcile passes the date only with a balance.
        /// </summary>
        public string BankBalanceDateText
        {
            get
            {
                return BankClosingBalance == null || BankBalanceDate == null 
                    ? "CLOSING BALANCE: ---" 
                    : "CLOSING BALANCE: " + BankBalanceDate.Value.ToString("dd/MM/yy");
            }
        }

        public DateTime? BankBalanceDate
        {
            get { return _bankBalanceDate; }
            private set
            {
                _bankBalanceDate = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankBalanceDateText));
            }
        }

        public string CalculatedBalanceText
        {
            get
            {
                return CalculatedBalance.HasValue
                    ? CalculatedBalance.Value.ToString("C2")
                    : BalanceUnvalaibleText;
            }
        }

        /// <summary>
        /// Public setter so that the balance recalculation after approve or unapprove can push a
        /// new value. Each set refreshes the text, the colour and both out-of-balance members.
        /// </summary>
        public decimal? CalculatedBalance
        {
            get { return _calculatedBalance; }
            set
            {
                _calculatedBalance = value;
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => CalculatedBalanceText));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => CalculatedBalanceForeColor));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceText));
                InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceForeColor));
            }
        }

        public string OutOfBalanceText
        {
            get
            {
                return OutOfBalance.HasValue
                    ? OutOfBalance.Value.ToString("C2")
                    : BalanceUnvalaibleText;
            }
        }

        /// <summary>
        /// Calculated minus bank balance. For example, calculated 1,050.00 and bank 1,000.00 gives
        /// 50.00, and bank 1,100.00 gives -50.00. It is null when either side is missing.
        /// </summary>
        private decimal? OutOfBalance
        {
            get
            {
                return BankClosingBalance == null || CalculatedBalance == null
                    ? null
                    : CalculatedBalance.Value - BankClosingBalance.Value;
            }
        }

        /// <summary>
        /// A non-zero difference, positive or negative, picks the out-of-balance colour. An unknown
        /// difference picks the secondary colour, and an exact zero picks the primary colour.
        /// </summary>
        public System.Drawing.Color OutOfBalanceForeColor
        {
            get
            {
                return (OutOfBalance != null && OutOfBalance != 0)
                    ? _infoOutOfBalanceForeColor
                    : OutOfBalance == null
                        ? _infoSecondaryForeColor
                        : _infoPrimaryForeColor;
            }
        }

        /// <summary>
        /// Empty until the list has loaded. Otherwise the label is built once and cached; when the
        /// context has no date, the cache stays empty and the context is asked again on the next
        /// read.
        /// </summary>
        public string BankFeedLastRequest
        {
            get
            {
                if (!IsDataListLoaded)
                    return string.Empty;

                if (string.IsNullOrEmpty(_bankFeedLastRequest))
                {
                    _bankFeedLastRequest = string.Empty;
                    var lastUpdatedDate = Context.GetBankFeedLastRequestDate();
                    if (lastUpdatedDate.HasValue)
                    {
                        // The stored request time is converted to local time before formatting as
                        // short time followed by long date.
                        var dateTime = lastUpdatedDate.Value.ToLocalTime();
                        _bankFeedLastRequest = string.Format("{0}: {1}  {2}",
                            Languages.BankFeeds_MatchTransaction_LastUpdatedLabel, dateTime.ToShortTimeString(),
                            dateTime.ToLongDateString());
                    }
                }
                return _bankFeedLastRequest;
            }
        }

        /// <summary>
        /// Clears both context caches for the last-request set and the local string, then notifies,
        /// so that the next read of BankFeedLastRequest queries the context again.
        /// </summary>
        public void ResetBankFeedlastRequest()
        {
            Context.ClearCache(SetType.BankFeedLastRequest);
            Context.ResetCachedObjects(SetType.BankFeedLastRequest);
            _bankFeedLastRequest = null;
            InvokePropertyChanged(this, "BankFeedLastRequest");
        }

        public bool IsContainApprovedTransaction()
        {
            // We need to cover the case where the last pending processing button is approved all 
            // but the visibility filter is toggled between visible and approved.
            return DataList.Any(a => a.MatchStatus == MatchStatus.Approved);
        }

        /// <summary>
        /// Counts rows the user has marked Approved that are still waiting to be submitted.
        /// </summary>
        public int NumberOfPendingApprovedTransaction()
        {
            return DataList.Count(a => a.MatchStatus == MatchStatus.Approved);
        }

        /// <summary>
        /// Also recreates the background queue if it has been cleared, so approvals queued after
        /// this read have a queue to run on.
        /// </summary>
        public IBankFeedApproveAllHandler BankFeedApproveAllObjectHandler
        {
            get
            {
                if (_backgroundQueue == null)
                    _backgroundQueue = new BackgroundQueue(ThreadQueueSize);
                return _bankFeedApproveAllObjectHandler ??
                       (_bankFeedApproveAllObjectHandler = new BankFeedApproveAllHandler());
            }
            set { _bankFeedApproveAllObjectHandler = value; }
        }

        /// <summary>
        /// Marks every Approved row as approving without submitting anything. Submission happens in
        /// ApprovedAllTransaction.
        /// </summary>
        public void PrepareAllMatchedTransaction()
        {
            var approvedLines = DataList.Where(a => a.MatchStatus == MatchStatus.Approved).ToList();
            //Prepare statement line transaction ids to be tracked while approving
            foreach (var approvedLine in approvedLines) 
                approvedLine.SetApprovingState(true);
        }

        /// <summary>
        /// Disables the approve-all button, takes the Approved lines, and starts a fresh handler
        /// for this run. Each line is then queued as its own background approval, so a failure
        /// affects only that one line. Every line's error goes to the handler's aggregation, and
        /// the success callback re-enables the button only if approved rows remain.
        /// </summary>
        internal void ApprovedAllTransaction(Action<Action> uiThreadHandler, Action<string, string> errorExceptionHandler,
            Action<bool> approveAllButton, IEnumerable<UIBankFeedStatementLine> lines, Action approvedAllTransactionCompleteHandler)
        {
            approveAllButton(false);
            // The list is taken once here, so rows marked Approved after this point are not part
            // of this run.
            var linesToBeApproved = lines.Where(a => a.MatchStatus == MatchStatus.Approved).ToListWithCheck();
            BankFeedApproveAllObjectHandler = new BankFeedApproveAllHandler();

            //Prepare statement line transaction ids to be tracked while approving

            UIThreadHandler.GetVisibleStatementLinesThenUpdateApproveState(DataList, linesToBeApproved, uiThreadHandler, true);

            // The handler uses this total to know when every queued line has reported back.
            BankFeedApproveAllObjectHandler.TotalRecordCounter = linesToBeApproved.Count;
            BankFeedApproveAllObjectHandler.ErrorExceptionHandler = errorExceptionHandler;
            BankFeedApproveAllObjectHandler.BankFeedApprovalAllSucessHandler = () =>
            {
                approveAllButton(IsContainApprovedTransaction());
            };

            foreach (var statementLine in linesToBeApproved)
            {
                // preempt statementline to be added for tracking notification on the Grid that it's being approved -optional
                UIThreadHandler.AddToApprovingLinesTrackingList(statementLine);

                // A line matched by a bank-feed rule is approved as a rule approval; any other
                // approved line is a plain match approval.
                var matchingType = statementLine.MatchedBankFeedRuleId != null
                    ? BankFeedMatchingType.TransactionRuleApprove
                    : BankFeedMatchingType.MatchApprove;

                ApproveTransactionWithBackgroundQueue(statementLine.ToEnumerable(), matchingType, uiThreadHandler,
                    BankFeedApproveAllObjectHandler.AgregateErrorException,
                    approvedAllTransactionCompleteHandler);
            }
        }

        /// <summary>
        /// Approves every Approved row in the current DataList, including rows the grid may not be
        /// showing.
        /// </summary>
        public void ApprovedAllTransaction(Action<Action> uiThreadHandler, Action<string, string> errorExceptionHandler, Action<bool> approveAllButton, Action approvedAllTransactionCompleteHandler)
        {
            ApprovedAllTransaction(uiThreadHandler, errorExceptionHandler, approveAllButton, DataList, approvedAllTransactionCompleteHandler);
        }

        /// <summary>
        /// Raises every balance-related notification once after a background load, because the load
        /// wrote the backing fields directly. Clears the flag so the next WorkCompleted skips this
        /// unless a new load set it.
        /// </summary>
        private void InvokePropertyChanges()
        {
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => IsBankClosingBalanceUnavailable));
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankBalanceDateText));

            InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankClosingBalanceText));
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => BankClosingBalanceForeColor));
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceText));
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => OutOfBalanceForeColor));

            InvokePropertyChanged(this, ObjectDescriber.GetName(() => CalculatedBalanceText));
            InvokePropertyChanged(this, ObjectDescriber.GetName(() => CalculatedBalanceForeColor));

            _invokePropertyChanges = false;
        }

        /// <summary>
        /// Notifications are raised before the base completion handler, so that the balance
        /// bindings are current when the base processing of the finished load runs.
        /// </summary>
        protected override void WorkCompleted(RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            if (_invokePropertyChanges)
            {
                InvokePropertyChanges();
            }

            base.WorkCompleted(runWorkerCompletedEventArgs);
        }

        /// <summary>
        /// Runs on the background worker. It resolves the account, fetches one container holding
        /// lines, matches and balances, stores the balances for WorkCompleted, and builds rows for
        /// the selected view.
        /// </summary>
        protected override IEnumerable<IBankFeedStatementLine> GetDataObjectList()
        {
            var bankFeedsMatchTransactionFilter = BankFeedsMatchTransactionFilter.ConvertToDTO();


            // We now need to reduce the number of entities we pull up when first logging in
            // So for first iteration we use saved API to get the preferred account
            if (!bankFeedsMatchTransactionFilter.AccountId.HasValue)
            {
                bankFeedsMatchTransactionFilter.AccountId = GetAccountForFirstLoad(); 
            }
            
            var container = GetMatchTransactionsByAccountIdWithCheckingOfCache(bankFeedsMatchTransactionFilter);

            // A missing container leaves the previous balance fields untouched and
            // _invokePropertyChanges unchanged, so nothing new is published.
            if (container == null)
                return Enumerable.Empty<IBankFeedStatementLine>();

            // Balances are stored before the empty-line checks, so an account with no bank lines
            // still shows its balances.
            _isBankClosingBalanceUnavailable = PrepareIsBankClosingBalanceUnavailable(container);
            _bankBalanceDate = container.BankBalanceDate;
            _bankClosingBalance = container.BankLatestClosingBalance;
            _calculatedBalance = container.CalculatedBalance;
            _invokePropertyChanges = true;

            var matchInfo = container.MatchTransactions;

            if (matchInfo == null)
                return Enumerable.Empty<IBankFeedStatementLine>();

            if (!matchInfo.BankTransactionLines.Any())
                return Enumerable.Empty<IBankFeedStatementLine>();

            // Only updated when lines exist, so an empty result keeps the rules from the previous
            // load.
            _appliedTransactionRules = container.AppliedTransactionRules;

            // Reads the view type from the live filter, not the converted DTO. Any value outside
            // the three handled views throws.
            switch (BankFeedsMatchTransactionFilter.SelectedTransactionType)
            {
                case BankFeedMatchTransactionFilterType.Current:
                    return GetCurrentBankFeedStatementLines(matchInfo);
                case BankFeedMatchTransactionFilterType.Approved:
                    return GetApprovedBankFeedStatementLines(matchInfo);
                case BankFeedMatchTransactionFilterType.Hidden:
                    return GetHiddenBankFeedStatementLines(matchInfo);

                default:
                    throw new ArgumentOutOfRangeException(BankFeedMatchTransactionFilterTypeException);
            }
        }

        /// <summary>
        /// While any transaction ids are still being approved, the context is told to ignore cached
        /// transactions, so that the reload reflects approvals made by the queue. With no handler
        /// or no tracked ids, the normal call is used.
        /// </summary>
        public IBankFeedsMatchTransactionContainer GetMatchTransactionsByAccountIdWithCheckingOfCache(
            IBankFeedsMatchTransactionFilter bankFeedsMatchTransactionFilter)
        {
            if (UIThreadHandler == null)
                return Context.GetMatchTransactionsByAccountId(bankFeedsMatchTransactionFilter);

            if (UIThreadHandler.StatementLineTransactionIdsBeingApproved == null)
                return Context.GetMatchTransactionsByAccountId(bankFeedsMatchTransactionFilter);

            if (!UIThreadHandler.StatementLineTransactionIdsBeingApproved.Any())
                return Context.GetMatchTransactionsByAccountId(bankFeedsMatchTransactionFilter);

            return Context.GetMatchTransactionsByAccountId(bankFeedsMatchTransactionFilter, ignoreCachedTransactions: true);
        }

        /// <summary>
        /// Reports unavailable unless both a closing balance and its date are present. A balance
        /// without a date counts as unavailable.
        /// </summary>
        private bool PrepareIsBankClosingBalanceUnavailable(IBankFeedsMatchTransactionContainer container)
        {
            if (container == null)
                return true;
            if (container.BankLatestClosingBalance != null)
                if (container.BankBalanceDate != null)
                    return false;
            return true;
        }

        /// <summary>
        /// Hidden view: each bank line becomes a row with no match or journal line, sorted by date,
        /// then description, then amount.
        /// </summary>
        private static IEnumerable<IBankFeedStatementLine> GetHiddenBankFeedStatementLines(
            IBankFeedMatchTransactions matchInfo)
        {
            return
                matchInfo.BankTransactionLines.Select(
                    t =>
                        new BankFeedStatementLine
                        {
                            BankTransactionLine = t,
                            MatchBankTransactionsWithJournalLine = null,
                            JournalLine = null
                        }).OrderBy(t => t.BankTransactionLine.Date)
                    .ThenBy(t => t.BankTransactionLine.Description)
                    .ThenBy(t => t.BankTransactionLine.Amount).ToList();
        }

        /// <summary>
        /// Approved view: one row per approved journal link. The bank line and journal line are
        /// looked up by id, and the link is rebuilt as a match object so the row shows as matched.
        /// </summary>
        private static IEnumerable<IBankFeedStatementLine> GetApprovedBankFeedStatementLines(
            IBankFeedMatchTransactions matchInfo)
        {
            return
                matchInfo.ApprovedBankFeedJournalLines.Select(
                    t =>
                        new BankFeedStatementLine
                        {
                            ApprovedBankFeedJournalLine = t,
                            BankTransactionLine =
                                matchInfo.BankTransactionLines.FirstOrDefault(a => a.BankFeedTransactionId == t.BankFeedTransactionId),
                            MatchBankTransactionsWithJournalLine =
                                new MatchBankTransactionsWithJournalLines
                                {
                                    BankFeedTransactionId = t.BankFeedTransactionId,
                                    JournalLineId = t.JournalLineId
                                },
                            JournalLine = matchInfo.JournalLines.FirstOrDefault(a => a.JournalLineId == t.JournalLineId)
                        }).OrderBy(t => t.BankTransactionLine.Date)
                    .ThenBy(t => t.BankTransactionLine.Description)
                    .ThenBy(t => t.BankTransactionLine.Amount).ToList();
        }

        /// <summary>
        /// Current view: splits bank lines into one-to-one matches, unmatched lines, lines with
        /// several candidate journal lines, and rule proposals, then merges and sorts them. Lines
        /// proposed by a rule are excluded from the unmatched set so they appear only once, as
        /// proposals.
        /// </summary>
        private IEnumerable<IBankFeedStatementLine> GetCurrentBankFeedStatementLines(
            IBankFeedMatchTransactions matchInfo)
        {
            // We should clean out duplicate matches as these can distort the prior computations
            var bankFeedsBankTransactionIdsThatIsAlreadyApproved =
                matchInfo.MatchBankTransactionsProposedFromRule.Select(p => p.BankFeedTransactionId);

            // Ids that have neither a journal match nor a rule proposal. Except returns distinct
            // ids, so ToDictionary cannot hit a duplicate key; the dictionary gives constant-time
            // lookups in GetUnmatchedLines.
            var notMatchedBankFeedTransactionIds =
                matchInfo.BankTransactionLines.Select(t => t.BankFeedTransactionId)
                    .Except(matchInfo.MatchBankTransactionsWithJournalLines.Select(t => t.BankFeedTransactionId))
                    .Except(bankFeedsBankTransactionIdsThatIsAlreadyApproved)
                    .ToDictionary(t => t, t => t);
            var oneToManyMatches =
                matchInfo.MatchBankTransactionsWithJournalLines.GroupBy(m => m.BankFeedTransactionId)
                    .Where(a => a.Count() > 1)
                    .Select(
                        a =>
                            new KeyValuePair<int, IEnumerable<int>>(a.Key,
                                a.ToList().Select(m => m.JournalLineId)))
                    .ToList();

            // Sorting by date, description and amount gives a stable grid order, whichever of the
            // four sources a row came from.
            return GetMatchedLines(oneToManyMatches, matchInfo)
                .Concat(GetUnmatchedLines(notMatchedBankFeedTransactionIds, matchInfo))
                .Concat(GetOneToManyMatchedLines(oneToManyMatches, matchInfo))
                .Concat(GetMatchedProposalLines(matchInfo))
                .OrderBy(t => t.BankTransactionLine.Date)
                .ThenBy(t => t.BankTransactionLine.Description)
                .ThenBy(t => t.BankTransactionLine.Amount).ToList();
        }

        /// <summary>
        /// Inner join from rule proposals to bank lines: a proposal with no bank line in this
        /// result is dropped, and a bank line with no proposal is not returned here.
        /// </summary>
        public IEnumerable<BankFeedStatementLine> GetMatchedProposalLines(IBankFeedMatchTransactions matchInfo)
        {
            return matchInfo.MatchBankTransactionsProposedFromRule.Join(matchInfo.BankTransactionLines,
                pl => pl.BankFeedTransactionId, btl => btl.BankFeedTransactionId,
                (pl, btl) => new BankFeedStatementLine
                {
                    BankTransactionLine = btl,
                    ProposedLine = pl,
                });
        }

        /// <summary>
        /// Journal line to match to bank line, so each row carries all three. Transactions listed
        /// in oneToManyMatches are skipped here because they appear once, as a suggestion row.
        /// </summary>
        private static IEnumerable<BankFeedStatementLine> GetMatchedLines(
            IEnumerable<KeyValuePair<int, IEnumerable<int>>> oneToManyMatches, IBankFeedMatchTransactions matchInfo)
        {
            return matchInfo.JournalLines.Join(matchInfo.MatchBankTransactionsWithJournalLines,
                    jl => jl.JournalLineId, m => m.JournalLineId,
                    (jl, m) => new {jl, m})
                .Join(matchInfo.BankTransactionLines, a => a.m.BankFeedTransactionId, btl => btl.BankFeedTransactionId,
                    (a, btl) => new {a, btl})
                .Where(a => !oneToManyMatches.Select(b => b.Key).Contains(a.a.m.BankFeedTransactionId))
                .Select(a =>
                    new BankFeedStatementLine
                    {
                        BankTransactionLine = a.btl,
                        MatchBankTransactionsWithJournalLine = a.a.m,
                        JournalLine = a.a.jl,
                    });
        }

        /// <summary>
        /// Bank lines whose id is in the not-matched set, as rows with no match or journal line.
        /// </summary>
        private static IEnumerable<BankFeedStatementLine> GetUnmatchedLines(
            Dictionary<int, int> notMatchedBankFeedTransactionIds, IBankFeedMatchTransactions matchInfo)
        {
            return matchInfo.BankTransactionLines
                .Where(t => notMatchedBankFeedTransactionIds.ContainsKey(t.BankFeedTransactionId))
                .Select(t => new BankFeedStatementLine
                {
                    BankTransactionLine = t,
                    MatchBankTransactionsWithJournalLine = null,
                    JournalLine = null
                });
        }

        /// <summary>
        /// One row per multi-match transaction, with no chosen journal line. The candidate journal
        /// line ids go into SuggestedMatches so the user can pick one.
        /// </summary>
        private static IEnumerable<BankFeedStatementLine> GetOneToManyMatchedLines(
            IEnumerable<KeyValuePair<int, IEnumerable<int>>> oneToManyMatches, IBankFeedMatchTransactions matchInfo)
        {
            return matchInfo.BankTransactionLines.Join(oneToManyMatches, btl => btl.BankFeedTransactionId,
                om => om.Key,
                (btl, om) =>
                    new BankFeedStatementLine
                    {
                        BankTransactionLine = btl,
                        MatchBankTransactionsWithJournalLine = null,
                        JournalLine = null,
                        SuggestedMatches = om.Value
                    });
        }

        /// <summary>
        /// After the base handles the list, refreshes the unassociated-accounts flag and the two
        /// bound labels, then pushes the saved account into the filter model.
        /// </summary>
        protected override void OnAfterDataListLoaded(UIModelList<UIBankFeedStatementLine, IBankFeedStatementLine> list)
        {
            base.OnAfterDataListLoaded(list);
            _hasUnassociatedAccounts = Context.HasUnassociatedAccountWithBankTransaction();

            InvokePropertyChanged(this, "BankFeedLastRequest");
            InvokePropertyChanged(this, "UnassociatedAccounts");

            // We now need to place the saved account
            // First get the saved account
            var account = Context.GetSelectedBankFeedAccount();  

            if (!account.HasValue)
                return; 

            // Then use the repo to populate the control
            IAccountLookup businessObject;

            // The saved account id must resolve to a cached lookup object. If it does not, the
            // filter keeps its current account.
            if (!((IUIObjectCache)Context).TryGetLookupObject(account.Value ,out businessObject))
                return; 

            var uiAccount = new UIAccountLookup(businessObject);

            // The lookup model is built outside the controller's usual model setup, so it needs
            // the context set here before the filter uses it.
            uiAccount.SetContext(Context);  //we need to set the context during UI model creation via controller/DTO object
            BankFeedsMatchTransactionFilter.InitialiseSelectedBankFeedAccount(uiAccount);
        }

        /// <summary>
        /// Account to load first, in order: an int passed as the first view parameter, then the
        /// account saved in the session store, then the filter's current selection. It returns null
        /// only when all three are missing.
        /// </summary>
        private int? GetAccountForFirstLoad()
        {
            if (EntInfo.Parameters != null && EntInfo.Parameters.Any())
                if (EntInfo.Parameters[0] is int)
                    return (int)EntInfo.Parameters[0];

            var sessionStore = Context.SessionStore; 

            if (sessionStore != null)
            {
                var account = sessionStore.GetInt(StoreKeys.BankFeedSavedAccount);

                if (account.HasValue)
                    return account;
            }

            return BankFeedsMatchTransactionFilter.SelectedBankFeedAccount == null
                ? (int?)null
                : BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id;
        }

        /// <summary>
        /// Credit card accounts use charge and payment wording; every other account type, or no
        /// selected account, uses withdrawals and deposits.
        /// </summary>
        public string GetWithdrawalsCaption()
        {
            return IsSelectedAccountACreditCard ? Languages.Banking_CreditCard_Charges : Languages.Banking_Withdrawals;
        }

        public string GetDepositsCaption()
        {
            return IsSelectedAccountACreditCard ? Languages.Banking_CreditCard_Payments : Languages.Banking_Deposits;
        }

        private bool IsSelectedAccountACreditCard
        {
            get
            {
                return BankFeedsMatchTransactionFilter.SelectedBankFeedAccount != null &&
                       BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.SubType == SubAccountType.CreditCard;
            }
        }

        /// <summary>
        /// Hides the transaction through the context and then removes the row, so the grid matches
        /// the server without a reload.
        /// </summary>
        public void HideLine(UIBankFeedStatementLine line)
        {
            Context.HideTransactions(new[] {line.BankFeedTransactionId});
            DataList.Remove(line);
        }

        /// <summary>
        /// Unhiding is done from the hidden view, so the row is removed there as it no longer
        /// belongs to that view.
        /// </summary>
        public void UnhideLine(UIBankFeedStatementLine line)
        {
            Context.UnhideTransactions(new[] {line.BankFeedTransactionId});
            DataList.Remove(line);
        }

        /// <summary>
        /// This and TransactionsCantBeChanged are both false when preferences are not loaded, so
        /// neither state is reported as known.
        /// </summary>
        public bool ChangeableTransactions
        {
            get { return CompanyPreferences != null && CompanyPreferences.ChangeableTransactions; }
        }

        public bool TransactionsCantBeChanged
        {
            get { return CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions; }
        }

        /// <summary>
        /// Sets the range from one month ago to today, both at midnight. AddMonths clamps to the
        /// shorter month's last day when that day does not exist.
        /// </summary>
        public void InitializeFilter()
        {
            BankFeedsMatchTransactionFilter.StartDate = DateTime.Now.AddMonths(-1).Date;
            BankFeedsMatchTransactionFilter.EndDate = DateTime.Now.Date;
        }

        #region "Updater event handlers"

        /// <summary>
        /// The four public events relay the updater's events, with this controller as the sender,
        /// so views subscribe to the controller instead of the updater.
        /// </summary>
        public event EventHandler<BankFeedsUpdater.UpdateSuccessEventArgs> UpdateSuccess;

        protected virtual void OnUpdateSuccess(BankFeedsUpdater.UpdateSuccessEventArgs e)
        {
            if (UpdateSuccess != null)
                UpdateSuccess(this, e);
        }

        public event EventHandler<BankFeedsUpdater.UpdateFaultedEventArgs> UpdateFaulted;

        protected virtual void OnUpdateFaulted(BankFeedsUpdater.UpdateFaultedEventArgs e)
        {
            if (UpdateFaulted != null)
                UpdateFaulted(this, e);
        }

        public event EventHandler<BankFeedsUpdater.UpdateCancelledEventArgs> UpdateCancelled;

        protected virtual void OnUpdateCancelled(BankFeedsUpdater.UpdateCancelledEventArgs e)
        {
            if (UpdateCancelled != null)
                UpdateCancelled(this, e);
        }

        public event EventHandler<BankFeedsUpdater.MessageBoxAlertEventArgs> MessageBoxAlert;

        protected virtual void OnMessageBoxAlert(BankFeedsUpdater.MessageBoxAlertEventArgs e)
        {
            if (MessageBoxAlert != null)
                MessageBoxAlert(this, e);
        }

        /// <summary>
        /// Authenticates for bank feeds first; a null result raises UpdateCancelled(false) and
        /// nothing else. Otherwise a new updater is built with the session token and the sync
        /// context, and its events are wired to the relays before Update starts it.
        /// </summary>
        public void UpdateBankFeeds(IUIViewPresenter presenter, SynchronizationContext synchronizationContext)
        {
            var authenticationResult = new AuthenticationLauncher(Context, presenter, OAuthSettings.BankFeed).Authenticate();
            if (authenticationResult == null)
            {
                OnUpdateCancelled(new BankFeedsUpdater.UpdateCancelledEventArgs(false));
                return;
            }

            _updater = new BankFeedsUpdater(Context, synchronizationContext, authenticationResult.Token.SessionToken);
            _updater.MessageBoxAlert += Updater_MessageBoxAlert;
            _updater.UpdateSuccess += Updater_UpdateSuccess;
            _updater.UpdateCancelled += Updater_UpdateCancelled;
            _updater.UpdateFaulted += Updater_UpdateFaulted;
            _updater.Update();
        }

        #endregion

        #region Private Event Handler

        private void Updater_MessageBoxAlert(object sender, BankFeedsUpdater.MessageBoxAlertEventArgs e)
        {
            OnMessageBoxAlert(e);
        }

        private void Updater_UpdateSuccess(object sender, BankFeedsUpdater.UpdateSuccessEventArgs e)
        {
            OnUpdateSuccess(e);
        }

        private void Updater_UpdateFaulted(object sender, BankFeedsUpdater.UpdateFaultedEventArgs e)
        {
            OnUpdateFaulted(e);
        }

        private void Updater_UpdateCancelled(object sender, BankFeedsUpdater.UpdateCancelledEventArgs e)
        {
            OnUpdateCancelled(e);
        }

        #endregion


        /// <summary>
        /// Replaces the whole map with the counts from this request; a null result throws instead
        /// of clearing the map.
        /// </summary>
        public void UpdateNewFeedInfo(IBankFeedRequestResult bankFeedRequestResult)
        {
            if (bankFeedRequestResult == null)
                throw new ArgumentNullException("bankFeedRequestResult"); 

            NewFeedInfo = bankFeedRequestResult.NewFeedInfo;
        }


        /// <summary>
        /// Opens a create or edit dialog for the line and, unless the dialog returns null, records
        /// the new business event id on the line. It then approves the line through the supplied
        /// delegate and calls onAfterTransactionCreated.
        /// </summary>
        public void CreateNewTransactionAndRefresh(IUIViewPresenter presenter, UIViewType viewType, EntityInfo entInfo, UIBankFeedStatementLine bankFeedStatementLine,
            Action<IEnumerable<UIBankFeedStatementLine>, BankFeedMatchingType, Action<Action>, Action<Exception>, Action> approveTransaction,
            Action<Action> invokeUI, Action<Exception> handleException, Action onTransactionCompleted,
            Action<UIBankFeedStatementLine> onAfterTransactionCreated)
        {
            if (presenter == null)
                throw new ArgumentNullException("presenter");

            if (bankFeedStatementLine == null)
                throw new ArgumentNullException("bankFeedStatementLine");
            
            if (onAfterTransactionCreated == null)
                throw new ArgumentNullException("onAfterTransactionCreated");

            if (approveTransaction == null)
                throw new ArgumentNullException("approveTransaction");

            int? id = null;
            var result = presenter.ShowUIViewDialog(viewType, entInfo);

            if (result == null)
                return; 
            
            // The dialog may return a boxed int directly or a details object; either supplies the
            // id. Any other non-null result leaves id null, and the approval still goes ahead.
            var directResult = result as int?;
            
            if (directResult != null)
                id = directResult;

            var indirectResult = result as BankFeedsBusinessEventReturnDetails; 

            if (indirectResult != null)
                id = indirectResult.BusinessEventId;             

            bankFeedStatementLine.UpdateMatchedBusinessEventId(id);

            var line = new List<UIBankFeedStatementLine> {bankFeedStatementLine};
            // The matching type follows the dialog type: see GetBankFeedMatchingType.
            var matchType = GetBankFeedMatchingType(viewType);
            approveTransaction(line, matchType, invokeUI, handleException, onTransactionCompleted);
            onAfterTransactionCreated(bankFeedStatementLine); 
        }

        /// <summary>
        /// Runs on the background queue. It marks the lines approving, sends them to the context in
        /// one batch, then updates each row from the returned journal lines. Validation errors
        /// reset only the affected rows; every path ends in onFinishHandler.
        /// </summary>
        public void ApproveTransaction(int accountId, IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines,
            BankFeedMatchingType matchingType, Action<Action> uiThreadHandler, Action<Exception> actionException, Action onFinishHandler)
        {
            var approveTransactions = new List<IBankFeedApproveJournalLine>();

            // Materialised once because the lines are enumerated up to three times: for building
            // the request, for the results, and for error lookup.
            var bankFeedStatementLineList = bankFeedStatementLines as IList<UIBankFeedStatementLine> ??
                                            bankFeedStatementLines.ToList();
            foreach (var bankFeedStatementLine in bankFeedStatementLineList)
            {
                // Rows are shown as approving before the server call, so the grid reflects the
                // pending state while the call runs.
                UIThreadHandler.GetVisibleStatementLineThenUpdateApproveState(DataList, bankFeedStatementLine, uiThreadHandler, true);
                approveTransactions.Add(new BankFeedApproveJournalLine
                {
                    BankFeedTransactionId = bankFeedStatementLine.BankFeedTransactionId,
                    JournalLineId = bankFeedStatementLine.MatchedJournalLineId,
                    BusinessEventId = bankFeedStatementLine.MatchedBusinessEventId,
                    EventId = bankFeedStatementLine.MatchedEventId,
                    BankFeedRuleId = bankFeedStatementLine.MatchedBankFeedRuleId,
                    MatchingType = matchingType
                });
            }

            try
            {
                // A single call covers every line; a validation failure lands in the catch below.
                var bankFeedsMatchTransactionContainer = Context.ApproveTransaction(accountId, approveTransactions);

                foreach (var bankFeedStatementLine in bankFeedStatementLineList)
                {
                    // Takes the first returned journal line for this bank transaction that has a
                    // parent entry, because the event ids are read from that parent.
                    var bankFeedJournalLine =
                        bankFeedsMatchTransactionContainer.BankFeedJournalLines.FirstOrDefault(
                            a => a.BankFeedTransactionId == bankFeedStatementLine.BankFeedTransactionId && a.JournalLine != null && a.JournalLine.JournalParent != null);

                    // A rule-proposed line receives the business event and event ids created by
                    // the approval, so the row can link to the new transaction.
                    if (bankFeedStatementLine.BusinessObject.ProposedLine != null && bankFeedJournalLine != null)
                    {
                        bankFeedStatementLine.BusinessObject.ProposedLine.BusinessEventId =
                            bankFeedJournalLine.JournalLine.JournalParent.BusinessEventId;
                        bankFeedStatementLine.BusinessObject.ProposedLine.EventId =
                            bankFeedJournalLine.JournalLine.JournalParent.EventIdentifier;
                    }

                    UIThreadHandler.UpdateMatchInfoUsingUIThread(DataList, bankFeedStatementLine, uiThreadHandler, bankFeedJournalLine);
                    UIThreadHandler.GetVisibleStatementLineThenUpdateApproveState(DataList, bankFeedStatementLine, uiThreadHandler);

                    //Catch early so our approveAllTransactionBankFeedInProgress is closed and the next approve will be enabled for processing
                    BankFeedApproveAllObjectHandler.AggregateUIThread();

                    //Recalculate selected bank account balance and update UI
                    if (BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id == accountId)
                        UIThreadHandler.RecalculateBalancesByApprovedStatement(
                            BankFeedsMatchTransactionFilter.SelectedBankFeedAccount,
                            bankFeedStatementLine, bankFeedJournalLine, this, uiThreadHandler);

                    // Removed from tracking only after all updates, so IsPendingApproving and the
                    // control enabling stay true until this line is finished.
                    UIThreadHandler.RemoveFromApprovingLinesTrackingList(bankFeedStatementLine);
                }
            }
            catch (HuxleyValidationException huxleyException)
            {
                foreach (var validationResult in huxleyException.ValidationResults)
                {
                    if (validationResult.BusinessObject is IBankFeedJournalLine)
                    {
                        var validationResultBusinessObject = (IBankFeedJournalLine)validationResult.BusinessObject;

                        // Expects the id in the result to be one of the lines sent; First throws
                        // if none matches.
                        var bankFeedStatementLine =
                            bankFeedStatementLineList.First(a => a.BankFeedTransactionId == validationResultBusinessObject.BankFeedTransactionId);

                        if (validationResultBusinessObject.JournalLine != null &&
                            validationResultBusinessObject.JournalLine.JournalParent != null)
                        {
                            UIThreadHandler.UpdateMatchInfoUsingUIThread(DataList, bankFeedStatementLine, uiThreadHandler, validationResultBusinessObject);
                        }
                        else
                        {
                            UIThreadHandler.RemoveMatchJournalLineUsingUIThread(DataList, bankFeedStatementLine, uiThreadHandler);
                        }

                        UIThreadHandler.GetVisibleStatementLineThenUpdateApproveState(DataList, bankFeedStatementLine, uiThreadHandler);

                        UIThreadHandler.RemoveFromApprovingLinesTrackingList(bankFeedStatementLine);
                    }
                    else if(validationResult.BusinessObject is IBankFeedApproveJournalLine)
                    {
                        var validationResultBusinessObject = (IBankFeedApproveJournalLine)validationResult.BusinessObject;

                        var bankFeedStatementLine = bankFeedStatementLineList.First(a => a.BankFeedTransactionId == validationResultBusinessObject.BankFeedTransactionId);
                        UIThreadHandler.RemoveMatchJournalLineUsingUIThread(DataList, bankFeedStatementLine, uiThreadHandler);
                        UIThreadHandler.GetVisibleStatementLineThenUpdateApproveState(DataList, bankFeedStatementLine, uiThreadHandler);
                        UIThreadHandler.RemoveFromApprovingLinesTrackingList(bankFeedStatementLine);
                    }
                    else
                    {
                        // A result tied to no known line falls back to the first line. Queued
                        // approvals send one line each, so this is that line.
                        var bankFeedStatementLine = bankFeedStatementLineList.FirstOrDefault();
                        UIThreadHandler.RemoveMatchJournalLineUsingUIThread(DataList, bankFeedStatementLine, uiThreadHandler);
                        UIThreadHandler.GetVisibleStatementLineThenUpdateApproveState(DataList, bankFeedStatementLine, uiThreadHandler);
                        UIThreadHandler.RemoveFromApprovingLinesTrackingList(bankFeedStatementLine);
                    }
                }
                // Reported once after every result has been handled, so the rows are already reset
                // when the caller shows the error.
                actionException(huxleyException);
            }
            catch (Exception exception)
            {
                actionException(exception);
            }
            finally
            {
                // Runs for success, validation failure and any other exception, so callers can
                // re-enable controls in every case.
                onFinishHandler();
            }
        }

        /// <summary>
        /// New invoices from the feed are approved as rule approvals, an edited invoice as a match
        /// approval, and quick receipts and receive or spend money as banking approvals. Any other
        /// view defaults to a match approval.
        /// </summary>
        private static BankFeedMatchingType GetBankFeedMatchingType(UIViewType viewType)
        {
            switch (viewType)
            {
                case UIViewType.BankFeedsInvoice_Add:
                case UIViewType.BankFeedsReceivedInvoice_Add:
                    return BankFeedMatchingType.TransactionRuleApprove;
                case UIViewType.BankFeedsInvoice_Edit:
                    return BankFeedMatchingType.MatchApprove;
                case UIViewType.QuickReceipt:
                case UIViewType.ReceiveMoneyBusinessAccount_Add:
                case UIViewType.SpendMoneyBusinessAccount_Add:
                    return BankFeedMatchingType.BankingApprove;
                default:
                    return BankFeedMatchingType.MatchApprove;
            }
        }

        private IBankFeedsMatchTransactionUIThreadHandler _uiThreadHandler;

        /// <summary>
        /// Created on first use, so a test or view can set its own handler before any approval
        /// runs.
        /// </summary>
        public IBankFeedsMatchTransactionUIThreadHandler UIThreadHandler
        {
            get { return _uiThreadHandler ?? (_uiThreadHandler = new BankFeedsMatchTransactionUIThreadHandler()); }
            set { _uiThreadHandler = value; }
        }

        /// <summary>
        /// Falls back to a default token that is never cancelled when the context has no source.
        /// </summary>
        public CancellationToken CompanyFileCancellationToken
        {
            get
            {
                if (Context.CancellationCompanyFileCancellationTokenSource != null)
                    return Context.CancellationCompanyFileCancellationTokenSource.Token;
                return new CancellationToken();
            }
        }

        /// <summary>
        /// The account id is read on the calling thread when the task is queued, not when it runs,
        /// so ApproveTransaction compares against the account chosen at approval time.
        /// </summary>
        public void ApproveTransactionWithBackgroundQueue(IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines,
            BankFeedMatchingType matchingType, Action<Action> uiThreadHandler, Action<Exception> actionException, Action onFinishHandler)
        {
            var accountId = BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id;
            _backgroundQueue.QueueTask(() => ApproveTransaction(accountId, bankFeedStatementLines,
            matchingType, uiThreadHandler, actionException, onFinishHandler), CompanyFileCancellationToken);
        }

        /// <summary>
        /// True while any transaction id is still tracked as being approved.
        /// </summary>
        public bool IsPendingApproving()
        {
            return _uiThreadHandler.StatementLineTransactionIdsBeingApproved.Any();
        }

        /// <summary>
        /// Unapproves, through the context, only the lines that have an approved journal link; all
        /// given lines are then cleared locally, untracked and, when a closing balance is known,
        /// used to recalculate the balances.
        /// </summary>
        public void UnapproveTransaction(IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines)
        {
            var bankFeedJournalLines =
                        bankFeedStatementLines.Where(a => a.BusinessObject.ApprovedBankFeedJournalLine != null)
                        .Select(a => a.BusinessObject.ApprovedBankFeedJournalLine).ToList();
            Context.UnapproveTransaction(bankFeedJournalLines);

            foreach (var uiBankFeedStatementLine in bankFeedStatementLines)
            {
                uiBankFeedStatementLine.BusinessObject.ApprovedBankFeedJournalLine = null;

                uiBankFeedStatementLine.SetApprovingState(false);
                UIThreadHandler.RemoveFromApprovingLinesTrackingList(uiBankFeedStatementLine);

                //Recalculate selected bank account balance and update UI
                if (!IsBankClosingBalanceUnavailable)
                {
                    UIThreadHandler.RecalculateBalancesByUnapprovedStatement(
                        BankFeedsMatchTransactionFilter.SelectedBankFeedAccount,
                        uiBankFeedStatementLine, this);
                }
            }
        }

        /// <summary>
        /// Same as the single-argument overload, then passes the same lines to the callback when
        /// one is given.
        /// </summary>
        public void UnapproveTransaction(IEnumerable<UIBankFeedStatementLine> bankFeedStatementLines, Action<IEnumerable<UIBankFeedStatementLine>> onFinishUnaaproveHandler)
        {
            UnapproveTransaction(bankFeedStatementLines);

            if (onFinishUnaaproveHandler != null)
                onFinishUnaaproveHandler(bankFeedStatementLines);
        }

        /// <summary>
        /// Asks the context for rule proposals for the saved account and applies each one to its
        /// matching row. A proposal with no eligible row is ignored.
        /// </summary>
        public void GetProposedTransactionsBasedOnRules(int[] bankFeedRuleIds)
        {
            int? accountId = Context.GetSelectedBankFeedAccount();

            if (accountId == null)
                return;

            var proposedTransactions = Context.GetProposedTransactionsBasedOnRules(accountId.Value, bankFeedRuleIds);

            foreach (var unmatchTransactionBasedOnRule in proposedTransactions)
            {
                // Get the single unapproved transaction for this ID.
                var uiStatementLine = DataList.FirstOrDefault(a => a.BankFeedTransactionId == unmatchTransactionBasedOnRule.BankFeedTransactionId
                                                & !a.MatchedBankFeedRuleId.HasValue
                                                & !a.MatchedBankFeedRuleType.HasValue
                                                & a.MatchStatus == MatchStatus.Unmatched
                                                & !a.IsMultipleMatches);

                if (uiStatementLine != null) uiStatementLine.UpdateRuleInfo(unmatchTransactionBasedOnRule);

            }
        }

        public bool HasUnassociatedAccount()
        {
            return _hasUnassociatedAccounts;
        }

        public void ClearNewFeedInfo()
        {
            NewFeedInfo = null;
        }

        /// <summary>
        /// Null when there is no feed info or no account selected. A missing or zero count formats
        /// with "No"; otherwise it formats the count.
        /// </summary>
        public string NewFeedInfoMessage
        {
            get
            {
                if (NewFeedInfo == null || BankFeedsMatchTransactionFilter == null || BankFeedsMatchTransactionFilter.SelectedBankFeedAccount == null)
                    return null;
                var accountId = BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id;
                if (!NewFeedInfo.ContainsKey(accountId) || NewFeedInfo[accountId] == 0)
                {
                    return string.Format(Languages.BankFeed_NewFeedAmount, "No", LearnMoreMessage);
                }
                var msg = string.Format(Languages.BankFeed_NewFeedAmount, NewFeedInfo[accountId], LearnMoreMessage);
                // For counts of one or less, every "transactions" in the formatted text becomes
                // "transaction". For example, a count of 1 yields "1 transaction", while a count
                // of 3 keeps the plural.
                return NewFeedInfo[accountId] <= 1 ? msg.Replace("transactions", "transaction") : msg;
            }
        }

        public string LearnMoreMessage
        {
            get
            {
                return Constants.BankFeedsMatchTransactionController_LearnMoreMessage_Learn_More;
            }
        }
        /// <summary>
        /// NZ companies get the NZ link; every other region gets the AU link.
        /// </summary>
        public string LearnMoreHyperlink
        {
            get
            {
                if (this.ComplianceRegion == ComplianceRegion.NZ)
                {
                    return Constants.BankFeedsMatchTransactionController_LearnMoreHyperlink_NZ;
                }
                else
                {
                    return Constants.BankFeedsMatchTransactionController_LearnMoreHyperlink_AU;
                }
            }
        }

        /// <summary>
        /// Any entitlement answer other than False, not just True, enables add and edit.
        /// </summary>
        public FormButtonsStates FormButtonState
        {
            get
            {
                return (Context.CurrentUser.HasEntitlement(SystemEntitlementId.ManageFeedsAndRules)
                        != HasEntitlement.False)
                           ? FormButtonsStates.AddEdit
                           : FormButtonsStates.None;
            }
        }

        public Color CalculatedBalanceForeColor
        {
            get
            {
                return (CalculatedBalance == null)
                    ? _infoSecondaryForeColor
                    : _infoPrimaryForeColor;
            }
        }

        public Color BankClosingBalanceForeColor
        {
            get
            {
                return (BankClosingBalance == null)
                    ? _infoSecondaryForeColor
                    : _infoPrimaryForeColor;
            }
        }

        /// <summary>
        /// Secondary marks a missing value, primary a known value, and the out-of-balance colour a
        /// non-zero difference; see the colour properties above.
        /// </summary>
        private readonly Color _infoSecondaryForeColor = Color.FromArgb(88, 89, 91);
        private readonly Color _infoPrimaryForeColor = Color.FromArgb(68, 68, 68);
        private readonly Color _infoOutOfBalanceForeColor = Color.FromArgb(200, 0, 0);

        public void LaunchBrowser(string urlAddress)
        {
            Win32Wrapper.LaunchWebBrowser(urlAddress);
        }

        /// <summary>
        /// Builds a tab-separated tooltip for a rule-matched row, with one line per rule
        /// allocation: account code, account name and currency amount. Empty when the row has no
        /// rule match, no rules are loaded, or the rule is not found.
        /// </summary>
        public string CalcRuleTooltip(UIBankFeedStatementLine row)
        {
            if (row == null || (!row.IsTransactionRuleMatch || row.MatchedBankFeedRuleId == null))
                return string.Empty;

            if (_appliedTransactionRules == null)
                return string.Empty;

            IBankFeedRule appliedTransactionRule =
                _appliedTransactionRules.FirstOrDefault(a => a.Id == row.MatchedBankFeedRuleId);

            if (appliedTransactionRule == null)
                return string.Empty;

            // Modifies the instance to add the Amount (if required) in the allocations
            appliedTransactionRule.SetAllocationAmount(row.Amount);

            var retStr = new StringBuilder();

            foreach (IBankFeedRuleAllocation trAlloc in appliedTransactionRule.BankFeedRuleAllocations)
            {
                // Allocations whose account cannot be looked up are skipped rather than shown
                // blank.
                var trAccPos = this.GetAccountLookupByID(trAlloc.AccountId);
                if (trAccPos == null)
                {
                    continue;
                }
                retStr.Append(string.Format("  {0}\t{1}\t{2}\r\n",

                           // ColHeaderRuleAccount
                           trAccPos.DisplayAccountText,

                           // ColHeaderRuleAccountName
                           trAccPos.AccountName,

                           //ColHeaderRuleAmount

                           trAlloc.Amount.ToString("C"))); 
            }

            return retStr.ToString();
        }

        /// <summary>
        /// Union removes duplicates by the rule's equality, and the result is a lazy sequence over
        /// the old one, so each added rule adds one more step to later enumeration.
        /// </summary>
        public void AddAppliedRules(IBankFeedRule newRule)
        {
            var listToAdd = new[] { newRule };

            if (_appliedTransactionRules == null)
                _appliedTransactionRules = new List<IBankFeedRule>();

            _appliedTransactionRules = _appliedTransactionRules.Union(listToAdd);
        }

        /// <summary>
        /// Redraws the approve state: rows whose transaction id is tracked show as approving, all
        /// others as not approving. Skipped in the Approved view and when no UI callback is given.
        /// </summary>
        public void GetVisibleBankStatementLinesThatAreApprovingThenUpdateTheStatus(Action<Action> uiThreadHandler)
        {
            if (uiThreadHandler == null)
            {
                return;
            }

            if (BankFeedsMatchTransactionFilter.SelectedTransactionType == BankFeedMatchTransactionFilterType.Approved)
            {
                return;
            }

            var approvingStatementLines =
                DataList.OfType<UIBankFeedStatementLine>().Where(line => UIThreadHandler.StatementLineTransactionIdsBeingApproved.Contains(line.BankFeedTransactionId));

            var notApprovingStatementLines =
                DataList.Except(approvingStatementLines);

            UIThreadHandler.GetVisibleStatementLinesThenUpdateApproveState(DataList, approvingStatementLines, uiThreadHandler, true);
            UIThreadHandler.GetVisibleStatementLinesThenUpdateApproveState(DataList, notApprovingStatementLines, uiThreadHandler, false);
        }

        /// <summary>
        /// Detaches the updater's handlers before cancelling it, so a late event from the cancelled
        /// update does not reach this controller or its views.
        /// </summary>
        protected override void Cleanup()
        {
            if (_updater != null)
            {
                _updater.MessageBoxAlert -= Updater_MessageBoxAlert;
                _updater.UpdateSuccess -= Updater_UpdateSuccess;
                _updater.UpdateCancelled -= Updater_UpdateCancelled;
                _updater.UpdateFaulted -= Updater_UpdateFaulted;
                _updater.UpdateCancel();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Decides the possible-match link for one grid cell. Only the MatchedMemo column gets an
        /// answer; there it is hidden when an event id exists and shown only for multiple matches
        /// or invoice or bill rule matches.
        /// </summary>
        public IPossibleMatchLinkAction PossibleMatchLink(UIBankFeedStatementLine row, string field)
        {
            if (ObjectDescriber.GetName(() => row.MatchedMemo) != field)
                return new PossibleMatchLinkNoAction();

            if (!string.IsNullOrWhiteSpace(row.MatchedEventId))
                return new PossibleMatchLinkNoShow();

            if (row.IsMultipleMatches || row.IsInvoiceRuleMatch || row.IsBillRuleMatch)
                return new PossibleMatchLinkShow();

            return new PossibleMatchLinkNoShow();
        }

        /// <summary>
        /// Never calls the callback, so the caller keeps the link as it is.
        /// </summary>
        private class PossibleMatchLinkNoAction : IPossibleMatchLinkAction
        {
            public void Show(Action<bool> showAction)
            {
            }
        }

        private class PossibleMatchLinkShow : PossibleMatchLinkAction
        {
            public PossibleMatchLinkShow() :
                base(true)
            {

            }
        }

        private class PossibleMatchLinkNoShow : PossibleMatchLinkAction
        {
            public PossibleMatchLinkNoShow() :
                base(false)
            {

            }
        }

        /// <summary>
        /// Passes the fixed show or hide flag to the caller's callback.
        /// </summary>
        private abstract class PossibleMatchLinkAction : IPossibleMatchLinkAction
        {
            private readonly bool _show;
            protected PossibleMatchLinkAction(bool show)
            {
                _show = show;
            }

            public virtual void Show(Action<bool> showAction)
            {
                showAction(_show);
            }
        }

        public interface IPossibleMatchLinkAction
        {
            void Show(Action<bool> showAction);
        }

        /// <summary>
        /// Opens the reconcile view with the account id, the closing balance and the balance date.
        /// The date is passed as null when there is no balance, so the view never gets a date
        /// without an amount.
        /// </summary>
        public void Reconcile()
        {
            Context.Presenter.ShowUIView(UIViewType.Reconcile,
                new EntityInfo(parameters: new object[3]
                                        {
                                            BankFeedsMatchTransactionFilter.SelectedBankFeedAccount.Id,
                                            BankClosingBalance,
                                            BankClosingBalance == null ? null : BankBalanceDate
                                        }));
        }

        /// <summary>
        /// Looked up once per controller from hover help for this window, region and product. A
        /// missing entry is cached as an empty string, so it is not looked up again.
        /// </summary>
        public string NoClosingBalanceHelpText
        { 
            get
            {
                if (_noClosingBalanceHelpText != null)
                    return _noClosingBalanceHelpText;

                HoverHelpEntry helpText = HoverHelpManager.GetHoverHelp(
                    HoverHelpWindowTag, 
                    NoClosingBalanceHelpTag, 
                    ComplianceRegion.ToString(), 
                    ((int)ProductCode).ToString(CultureInfo.InvariantCulture)); 

                _noClosingBalanceHelpText = (helpText == null)
                    ? string.Empty
                    : string.Join(Environment.NewLine, helpText.HelpText);

                return _noClosingBalanceHelpText;
            }
        }
        
        private const string NoClosingBalanceHelpTag = "NoClosingBalance";
        private const string HoverHelpWindowTag = "BankFeedsMatchTransaction";

        /// <summary>
        /// Reverses the balance effect only for rows in Matched status; rows in any other status
        /// leave the balances unchanged.
        /// </summary>
        public void UndoApprovedCalculatedBalance(IUIBankFeedStatementLine approvedLine)
        {
            if (approvedLine.MatchStatus != MatchStatus.Matched)
                return; 
            
            UIThreadHandler.RecalculateBalancesByUnapprovedStatement(BankFeedsMatchTransactionFilter.SelectedBankFeedAccount, approvedLine, this);
        }

        private const string BankFeedMatchTransactionFilterTypeException = "BankFeedMatchTransactionFilterType";
        private string _noClosingBalanceHelpText;

        private const string BalanceUnvalaibleText = "---";

        /// <summary>
        /// Enables the controls only when no transaction is being approved, applied through the UI
        /// thread handler.
        /// </summary>
        public void SetBankFeedsControlsEnabledProperties(Action<bool> methodToSetTheControls)
        {
            if (methodToSetTheControls != null)
            {
                UIThreadHandler.InvokeBoolAction(methodToSetTheControls, !UIThreadHandler.StatementLineTransactionIdsBeingApproved.Any());
            }
        }

        /// <summary>
        /// Applies the given value through the UI thread handler, regardless of any approvals still
        /// tracked.
        /// </summary>
        public void SetBankFeedsControlsEnabledProperties(Action<bool> methodToSetTheControls, bool value)
        {
            if (methodToSetTheControls != null)
            {
                UIThreadHandler.InvokeBoolAction(methodToSetTheControls, value);
            }
        }

        public void SetBankFeedsControlsEnabledProperties(Action methodToSetTheControls)
        {
            if (methodToSetTheControls != null)
            {
                UIThreadHandler.InvokeAction(methodToSetTheControls);
            }
        }

        /// <summary>
        /// A forced close skips the warning; a missing alert object is replaced with a default
        /// MessageBoxAlert.
        /// </summary>
        public void ShowClosingAlert(bool isFormForceClosing, IMessageBoxAlert messageBoxAlert)
        {
            if (messageBoxAlert == null)
                messageBoxAlert = new MessageBoxAlert();

            if (!isFormForceClosing)
            {
                messageBoxAlert.Show(
                MessageBoxAlertType.Warning,
                Languages.BankFeeds_MatchTransaction_FormClosingMessage,
                Languages.BankFeeds_MatchTransaction_FormClosingTitle,
                closeButtonText: Languages.MessageBoxAlert_Close);
            }
        }

        public bool HasStatementlinesBeingProcessed()
        {
            return UIThreadHandler.StatementLineTransactionIdsBeingApproved.Any();
        }

        /// <summary>
        /// Set by a background load and cleared by InvokePropertyChanges, so that WorkCompleted
        /// raises the balance notifications once per load.
        /// </summary>
        private bool _invokePropertyChanges;
        private string _bankFeedLastRequest;
        private bool _isBankClosingBalanceUnavailable;
        private decimal? _bankClosingBalance;
        private DateTime? _bankBalanceDate;
        private decimal? _calculatedBalance;
        private IBankFeedApproveAllHandler _bankFeedApproveAllObjectHandler;
    }
}
