/*
 * Matches an account's bank feed statement lines against its journal lines. A read builds one of
 * three views: hidden lines, approved pairs, or open lines paired by amount with unreconciled
 * journal lines, with active rules proposing entries for lines that have no such match. Each view
 * is cached per account, view type and date range. Approving, unapproving, hiding and rule
 * proposals all empty that cache, so the next read rebuilds. The chosen account and the last
 * statement date are kept in the session store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using ValidationResult = VALNEVIK.Huxley.API.Core.Validation.ValidationResult;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The match screen's context: an account's stored bank feed lines with the unreconciled journal
    /// lines of the same amount, proposals of the stored rules, approvals (which clear the journal
    /// line for reconciling) and hidden lines. Lists are kept per account and filter until something changes.
    /// </summary>
    public class BankFeedsMatchTransactionContext : UIContext, IBankFeedsMatchTransactionContext
    {
        /// <summary>
        /// Built views, keyed by account, view type and dates. Every write through this context
        /// clears the whole cache, so views reflect the changes made here.
        /// </summary>
        private readonly Dictionary<string, IBankFeedsMatchTransactionContainer> _matches = new Dictionary<string, IBankFeedsMatchTransactionContainer>();

        public BankFeedsMatchTransactionContext(IUIContext context) : base(context)
        {
        }

        public CancellationTokenSource CancellationCompanyFileCancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>With no account in the filter, the one last chosen, else the first linked to a feed, else the first whose feed has lines (imported from a file); it is kept as the chosen account.</summary>
        public IBankFeedsMatchTransactionContainer GetMatchTransactionsByAccountId(IBankFeedsMatchTransactionFilter filter, bool ignoreCachedTransactions = false)
        {
            // Feed accounts with account id 0 count as unlinked and are passed over. When no
            // account is found anywhere, the result is null and nothing is remembered.
            var accountId = filter.AccountId ?? GetSelectedBankFeedAccount() ?? Database.Table<BankFeedAccount>().Where(a => a.AccountId != 0).Select(a => (int?)a.AccountId).FirstOrDefault() ?? Database.Table<BankFeedTransaction>().Select(t => (int?)t.AccountId).FirstOrDefault();
            if (accountId == null)
            {
                return null;
            }
            // The chosen account is saved so that the next read without an account returns to it.
            SessionStore.SetObject(StoreKeys.BankFeedSavedAccount, accountId.Value);
            // Null dates join as empty text: account 12 in the Approved view with no dates gives
            // the key "12|Approved||".
            var key = string.Join("|", accountId, filter.SelectedTransactionType, filter.StartDate, filter.EndDate);
            IBankFeedsMatchTransactionContainer container;
            // ignoreCachedTransactions forces a rebuild, and the rebuilt view replaces the cached
            // one.
            if (ignoreCachedTransactions || !_matches.TryGetValue(key, out container))
            {
                container = Matches(accountId.Value, filter);
                _matches[key] = container;
            }
            return container;
        }

        private IBankFeedsMatchTransactionContainer Matches(int accountId, IBankFeedsMatchTransactionFilter filter)
        {
            // Dates are compared by day, so the time of day on feed lines or filter bounds does
            // not matter; both ends are inclusive.
            var lines = Database.Table<BankFeedTransaction>().Where(t => t.AccountId == accountId
                && (filter.StartDate == null || t.Date.Date >= filter.StartDate.Value.Date)
                && (filter.EndDate == null || t.Date.Date <= filter.EndDate.Value.Date)).ToList();
            // Pairs of a journal transaction and its cleared-line row on the account; all three
            // views and the balance use them.
            var bankLines = BankLines.Of(Database, accountId);
            var info = new BankFeedMatchTransactions();
            var rules = new List<IBankFeedRule>();
            switch (filter.SelectedTransactionType)
            {
                case BankFeedMatchTransactionFilterType.Hidden:
                    // The hidden view lists only the hidden lines, with no journal lines.
                    info.BankTransactionLines = lines.Where(t => t.IsHidden).ToList<IBankFeedStatementLine>();
                    break;
                case BankFeedMatchTransactionFilterType.Approved:
                    // Each approved line is shown with the journal line it cleared; a line whose
                    // journal line is no longer among the account's pairs is left out.
                    foreach (var line in lines.Where(t => !t.IsHidden && t.ClearedJournalLineId.HasValue))
                    {
                        var pair = bankLines.FirstOrDefault(p => p.Value.Id == line.ClearedJournalLineId);
                        if (pair.Value == null)
                        {
                            continue;
                        }
                        var journalLine = JournalLine(accountId, pair);
                        info.BankTransactionLines.Add(line);
                        info.JournalLines.Add(journalLine);
                        info.ApprovedBankFeedJournalLines.Add(new BankFeedJournalLine { BankFeedTransactionId = line.Id, JournalLineId = journalLine.JournalLineId, JournalLine = journalLine });
                    }
                    break;
                default:
                    // Open lines are neither hidden nor approved. Candidates are journal lines
                    // that are neither cleared nor reconciled, each built once so that the same
                    // object can be recognised below.
                    var open = lines.Where(t => !t.IsHidden && !t.ClearedJournalLineId.HasValue).ToList();
                    var candidates = bankLines.Where(p => !p.Value.Cleared && !p.Value.ReconciledDate.HasValue).Select(p => JournalLine(accountId, p)).ToList();
                    // Active rules are sorted by ascending priority value, so the lowest value is
                    // tried first.
                    var activeRules = Database.Table<BankFeedRule>().Where(r => r.IsActive).OrderBy(r => r.Priority).ToList();
                    foreach (var line in open)
                    {
                        info.BankTransactionLines.Add(line);
                        // Matching is by exact amount only: a feed line of -45.00 pairs with every
                        // candidate whose effect on the account is -45.00, and one journal line
                        // can be offered to several feed lines.
                        var same = candidates.Where(j => j.Amount == line.Amount).ToList();
                        foreach (var journalLine in same)
                        {
                            info.MatchBankTransactionsWithJournalLines.Add(new MatchBankTransactionsWithJournalLines { BankFeedTransactionId = line.Id, JournalLineId = journalLine.JournalLineId });
                            // Each journal line is listed once, even when it matches several feed
                            // lines.
                            if (!info.JournalLines.Contains(journalLine))
                            {
                                info.JournalLines.Add(journalLine);
                            }
                        }
                        // Rules are consulted only when no journal line has the feed line's
                        // amount.
                        var proposal = same.Any() ? null : Propose(line, activeRules);
                        if (proposal != null)
                        {
                            info.MatchBankTransactionsProposedFromRule.Add(proposal);
                            // The rule behind each proposal is collected here, and the list is
                            // de-duplicated below.
                            rules.Add(activeRules.First(r => r.Id == proposal.BankFeedRuleId));
                        }
                    }
                    break;
            }
            // The calculated balance adds up the effects on the account of the journal lines
            // already cleared or reconciled.
            return new BankFeedsMatchTransactionContainer
            {
                MatchTransactions = info,
                AppliedTransactionRules = rules.Distinct().ToList(),
                CalculatedBalance = bankLines.Where(p => p.Value.Cleared || p.Value.ReconciledDate.HasValue).Sum(p => BankLines.Effect(Database, accountId, p.Key))
            };
        }

        private BankFeedsMatchJournalLine JournalLine(int accountId, KeyValuePair<JournalTransaction, ClearedJournalLine> pair)
        {
            // The match row's id is the cleared-line row's id, and its amount is the effect on the
            // account that BankLines.Effect returns; a missing id number is shown as empty text.
            return new BankFeedsMatchJournalLine
            {
                JournalLineId = pair.Value.Id,
                Amount = BankLines.Effect(Database, accountId, pair.Key),
                JournalParent = new ReconcileJournalParentSummary { JournalTransactionId = pair.Value.Id, BusinessEventId = pair.Key.BusinessEventId, DateOccurred = pair.Key.Date, EventIdentifier = pair.Key.IdNumber ?? string.Empty, Memo = pair.Key.Memo }
            };
        }

        /// <summary>The proposal of the first rule (by priority) that applies to the line.</summary>
        private static IBankFeedProposedLine Propose(BankFeedTransaction line, IEnumerable<IBankFeedRule> rules)
        {
            // The rules must arrive in priority order, because the first one that applies wins;
            // null when none applies.
            var rule = rules.FirstOrDefault(r => Applies(r, line));
            return rule == null ? null : new BankFeedProposedLine { BankFeedTransactionId = line.Id, BankFeedRuleId = rule.Id, RuleType = rule.RuleType, CardId = rule.CardId, Memo = rule.Memo };
        }

        /// <summary>A rule applies to a line of its accounts on its side (money in for receive money and invoices) that meets all its conditions.</summary>
        private static bool Applies(IBankFeedRule rule, BankFeedTransaction line)
        {
            // Receive money and invoice rules need money in, that is a positive amount; every
            // other rule type needs an amount of zero or less.
            var moneyIn = rule.RuleType == BankFeedRuleType.ReceiveMoney || rule.RuleType == BankFeedRuleType.Invoices;
            // The comparison reads as moneyIn == (line.Amount > 0). A rule with no conditions, or
            // with every condition NotUsed, never applies; NotUsed conditions pass Meets, so only
            // the used ones decide.
            return (rule.ApplyToAllAccounts || rule.BankFeedRuleAccounts.Any(a => a.AccountId == line.AccountId))
                && moneyIn == line.Amount > 0
                && rule.BankFeedRuleConditions.Any(c => c.CriteriaMatch != (int)BankFeedRuleCriteriaMatch.NotUsed)
                && rule.BankFeedRuleConditions.All(c => Meets(c, line));
        }

        private static bool Meets(IBankFeedRuleCondition condition, BankFeedTransaction line)
        {
            // A null description or criteria value counts as empty text, and the text tests ignore
            // case.
            var text = line.Description ?? string.Empty;
            var value = condition.CriteriaValue ?? string.Empty;
            decimal number;
            // The criteria value is parsed with invariant number rules, so "1,250.50" gives
            // 1250.50; a value that does not parse leaves 0.
            decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number);
            // Numeric tests use the amount without its sign: a line of -80 meets a "greater than
            // 50" condition.
            var amount = Math.Abs(line.Amount);
            switch ((BankFeedRuleCriteriaMatch)condition.CriteriaMatch)
            {
                case BankFeedRuleCriteriaMatch.StringIs:
                    return string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                case BankFeedRuleCriteriaMatch.StringStartsWith:
                    return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                case BankFeedRuleCriteriaMatch.StringContains:
                    return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case BankFeedRuleCriteriaMatch.NumericEquals:
                    return amount == number;
                case BankFeedRuleCriteriaMatch.NumericGreaterThan:
                    return amount > number;
                case BankFeedRuleCriteriaMatch.NumericLessThan:
                    return amount < number;
                default:
                    // NotUsed, and any other match kind not listed, passes.
                    return true;
            }
        }

        /// <summary>The date of the newest statement line the feeds delivered, kept until the set is cleared.</summary>
        public DateTime? GetBankFeedLastRequestDate()
        {
            // Once found, the date is held in the session store. A file with no feed lines gives
            // null, which is stored and looked up again on the next call.
            var date = SessionStore.GetDateTime(SetType.BankFeedLastRequest);
            if (date == null)
            {
                date = Database.Table<BankFeedTransaction>().Select(t => (DateTime?)t.Date).Max();
                SessionStore.SetObject(SetType.BankFeedLastRequest, date);
            }
            return date;
        }

        public void ResetCachedObjects(params SetType[] setTypes)
        {
            // Clears the cached views as well as the named sets, so both are rebuilt.
            _matches.Clear();
            ClearCache(setTypes);
        }

        /// <summary>Whether feed lines came in for an account no bank feed is linked to.</summary>
        public bool HasUnassociatedAccountWithBankTransaction()
        {
            // Feed accounts with account id 0 are not linked and are left out of the linked list.
            var linked = Database.Table<BankFeedAccount>().Where(a => a.AccountId != 0).Select(a => a.AccountId).ToList();
            return Database.Table<BankFeedTransaction>().Any(t => !linked.Contains(t.AccountId));
        }

        public int? GetSelectedBankFeedAccount()
        {
            return SessionStore.GetInt(StoreKeys.BankFeedSavedAccount);
        }

        public void HideTransactions(IEnumerable<int> bankFeedTransactionIds)
        {
            SetHidden(bankFeedTransactionIds, true);
        }

        public void UnhideTransactions(IEnumerable<int> bankFeedTransactionIds)
        {
            SetHidden(bankFeedTransactionIds, false);
        }

        private void SetHidden(IEnumerable<int> bankFeedTransactionIds, bool hidden)
        {
            // Ids with no matching line are ignored. All changes are saved together, and the
            // cached views are dropped.
            foreach (var line in Database.Table<BankFeedTransaction>().Where(t => bankFeedTransactionIds.Contains(t.Id)))
            {
                line.IsHidden = hidden;
            }
            Database.Save();
            _matches.Clear();
        }

        /// <summary>
        /// Approves each line against its journal line, or the line of its business event on the account,
        /// when that is unreconciled, not cleared and of the line's amount: the journal line is cleared and
        /// the feed line allocated to the event. Nothing is kept when any line fails, but for the transactions
        /// recorded first for the lines that rules propose.
        /// </summary>
        public IBankFeedsMatchTransactionContainer ApproveTransaction(int accountId, IList<IBankFeedApproveJournalLine> approveJournalLines)
        {
            // A line that a rule of money spent or received proposes is approved against the rule's transaction, recorded first.
            var recorded = approveJournalLines.Where(r => r.MatchingType == BankFeedMatchingType.TransactionRuleApprove && r.JournalLineId == null && r.BusinessEventId == null).ToDictionary(r => r, r => RecordRuleTransaction(accountId, r));
            // The recorded transactions are keyed by the request objects themselves. A rule of
            // another kind records nothing, which leaves its request to fail below.
            var bankLines = BankLines.Of(Database, accountId);
            var results = new List<IValidationResult>();
            // Pairs taken so far in this call: a journal line taken for one request is not offered
            // to a later one, so two feed lines cannot clear the same journal line.
            var found = new List<KeyValuePair<BankFeedTransaction, KeyValuePair<JournalTransaction, ClearedJournalLine>>>();
            foreach (var request in approveJournalLines)
            {
                var line = Database.Table<BankFeedTransaction>().FirstOrDefault(t => t.Id == request.BankFeedTransactionId && t.AccountId == accountId);
                // An explicit business event id takes precedence over the one just recorded for
                // the request.
                var businessEventId = request.BusinessEventId ?? (recorded.ContainsKey(request) ? recorded[request] : null);
                // A request naming a journal line looks only at that line; otherwise it looks at
                // every line of the business event on the account. Only lines that are not
                // cleared, not reconciled and not yet taken, and whose effect equals the feed
                // line's amount, remain.
                var pairs = line == null || (request.JournalLineId == null && businessEventId == null) ? new List<KeyValuePair<JournalTransaction, ClearedJournalLine>>() : bankLines
                    .Where(p => request.JournalLineId.HasValue ? p.Value.Id == request.JournalLineId : p.Key.BusinessEventId == businessEventId)
                    .Where(p => !p.Value.Cleared && !p.Value.ReconciledDate.HasValue && found.All(f => f.Value.Value != p.Value) && BankLines.Effect(Database, accountId, p.Key) == line.Amount)
                    .ToList();
                // The request also fails when the feed line is missing, belongs to another account
                // or is already approved.
                if (line == null || line.ClearedJournalLineId.HasValue || !pairs.Any())
                {
                    results.Add(new ValidationResult(Severity.Error, "JournalLineId", "The statement line has no unreconciled transaction of its amount to approve against.", 0, request));
                    continue;
                }
                // When several pairs qualify, the first is taken.
                found.Add(new KeyValuePair<BankFeedTransaction, KeyValuePair<JournalTransaction, ClearedJournalLine>>(line, pairs[0]));
            }
            // Every request is checked before anything changes, so a single failure leaves all
            // feed lines and journal lines as they were.
            if (results.Any())
            {
                throw new HuxleyValidationException(results);
            }
            var approved = new List<IBankFeedJournalLine>();
            foreach (var match in found)
            {
                // The feed line records both the business event and the cleared-line row; the
                // approved view and unapproving read these ids.
                match.Key.BusinessEventId = match.Value.Key.BusinessEventId;
                match.Key.ClearedJournalLineId = match.Value.Value.Id;
                match.Value.Value.Cleared = true;
                var journalLine = JournalLine(accountId, match.Value);
                approved.Add(new BankFeedJournalLine { BankFeedTransactionId = match.Key.Id, JournalLineId = journalLine.JournalLineId, JournalLine = journalLine });
            }
            // All approvals are saved at once, and the cache is dropped after the save.
            Database.Save();
            _matches.Clear();
            return new BankFeedsMatchTransactionContainer { BankFeedJournalLines = approved };
        }

        /// <summary>
        /// The spend or receive money of the line's rule: the line's amount to or from the account, on its date, for the rule's
        /// card and memo (else the line's description), shared among the rule's allocation lines by their percentages
        /// (the last takes what rounding leaves); null for a rule of another kind.
        /// </summary>
        private int? RecordRuleTransaction(int accountId, IBankFeedApproveJournalLine request)
        {
            var line = Database.Table<BankFeedTransaction>().FirstOrDefault(t => t.Id == request.BankFeedTransactionId && t.AccountId == accountId);
            var rule = Database.Table<BankFeedRule>().FirstOrDefault(r => r.Id == request.BankFeedRuleId);
            // A missing line or rule, or a rule without allocations, records nothing either.
            if (line == null || rule == null || !rule.BankFeedRuleAllocations.Any() || (rule.RuleType != BankFeedRuleType.SpendMoney && rule.RuleType != BankFeedRuleType.ReceiveMoney))
            {
                return null;
            }
            // The transaction uses the amount without its sign: a feed line of -100 is recorded as
            // 100 paid.
            var total = Math.Abs(line.Amount);
            // Allocation values are percentages, and each share is rounded to cents: three
            // allocations of 33.33% of 100 give 33.33 each.
            var amounts = rule.BankFeedRuleAllocations.Select(a => Math.Round(total * a.AllocationValue / 100m, 2)).ToList();
            // Whatever the rounded shares leave over goes to the last allocation, so in the
            // example above the last becomes 33.34 and the lines total 100.
            amounts[amounts.Count - 1] += total - amounts.Sum();
            var allocations = rule.BankFeedRuleAllocations.Select((a, i) => new { a.AccountId, a.TaxCodeId, Amount = amounts[i] }).ToList();
            if (rule.RuleType == BankFeedRuleType.ReceiveMoney)
            {
                // The receipt is marked tax inclusive, with the allocated amounts as its lines;
                // when the rule has no memo, the feed line's description is used.
                var receipt = new CashReceipt { AccountId = accountId, CardId = rule.CardId, DateOccurred = line.Date, Memo = rule.Memo ?? line.Description, IsTaxInclusive = true, ReceivedAmount = total };
                allocations.ForEach(a => receipt.Lines.Add(new CashReceiptLine { AccountId = a.AccountId, TaxCodeId = a.TaxCodeId, Amount = a.Amount }));
                return CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntCashReceiptEventService>().InsertItem(receipt).Id;
            }
            var payment = new CashPayment { AccountId = accountId, CardId = rule.CardId, DateOccurred = line.Date, Memo = rule.Memo ?? line.Description, IsTaxInclusive = true, PaidAmount = total };
            allocations.ForEach(a => payment.Lines.Add(new CashPaymentLine { AccountId = a.AccountId, TaxCodeId = a.TaxCodeId, Amount = a.Amount }));
            return CreateService<VALNEVIK.Huxley.API.Services.Accounting.IIntCashPaymentEventService>().InsertItem(payment).Id;
        }

        /// <summary>Undoes approvals: the feed lines are open again and their journal lines, unless reconciled since, no longer cleared.</summary>
        public void UnapproveTransaction(IList<IBankFeedJournalLine> bankFeedJournalLines)
        {
            foreach (var approved in bankFeedJournalLines)
            {
                var line = Database.Table<BankFeedTransaction>().FirstOrDefault(t => t.Id == approved.BankFeedTransactionId);
                var row = Database.Table<ClearedJournalLine>().FirstOrDefault(r => r.Id == approved.JournalLineId);
                // A journal line reconciled since its approval stays cleared; only the feed line
                // is reopened.
                if (row != null && !row.ReconciledDate.HasValue)
                {
                    row.Cleared = false;
                }
                // Missing feed lines or rows are skipped, so unapproving the same pair twice
                // changes nothing more.
                if (line != null)
                {
                    line.BusinessEventId = null;
                    line.ClearedJournalLineId = null;
                }
            }
            Database.Save();
            _matches.Clear();
        }

        /// <summary>What the given rules propose for the account's open lines.</summary>
        public IEnumerable<IBankFeedProposedLine> GetProposedTransactionsBasedOnRules(int accountId, int[] bankFeedRuleIds)
        {
            // Only active rules among the given ids are used, in priority order; unknown or
            // inactive ids are ignored.
            var rules = Database.Table<BankFeedRule>().Where(r => r.IsActive && bankFeedRuleIds.Contains(r.Id)).OrderBy(r => r.Priority).ToList();
            // The cache is cleared here too, so the next read rebuilds its view.
            _matches.Clear();
            // Only the account's open lines, neither hidden nor approved, are proposed for; lines
            // that no rule applies to are left out.
            return Database.Table<BankFeedTransaction>()
                .Where(t => t.AccountId == accountId && !t.IsHidden && !t.ClearedJournalLineId.HasValue)
                .Select(t => Propose(t, rules)).Where(p => p != null).ToList();
        }
    }
}
