using System;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A line of a bank feed statement.</summary>
    public class UIBankFeedStatementLine : UIObject<IBankFeedStatementLine>, IUIBankFeedStatementLine
    {
        public UIBankFeedStatementLine()
        {
        }

        public UIBankFeedStatementLine(IBankFeedStatementLine line) : base(line)
        {
        }

        public int BankFeedTransactionId => BusinessObject.BankFeedTransactionId;

        public DateTime Date => BusinessObject.Date;

        /// <summary>Money into the account: a deposit (a payment on a credit card).</summary>
        public bool IsCredit => BusinessObject.Deposit.HasValue;

        public decimal Amount => BusinessObject.Deposit ?? BusinessObject.Withdrawal ?? 0;

        public decimal? Deposit => BusinessObject.Deposit;

        public decimal? Withdrawal => BusinessObject.Withdrawal;

        public BankFeedTransactionType Type => BusinessObject.Type;

        /// <summary>The cheque number a cheque line's description carries: its last run of digits; empty when it has none.</summary>
        public string ExtractChequeNum()
        {
            var match = System.Text.RegularExpressions.Regex.Match(BusinessObject.Description ?? string.Empty, @"\d+(?!.*\d)");
            return match.Success ? match.Value : string.Empty;
        }

        public string DescriptionDisplay => BusinessObject.Description;
        public int? MatchedCardIdInRule => BusinessObject.MatchedCardIdInRule;

        /// <summary>Matched once approved; ready to approve (Approved) with a journal line or a recorded rule transaction.</summary>
        public MatchStatus MatchStatus => BusinessObject.ApprovedBankFeedJournalLine != null ? MatchStatus.Matched
            : BusinessObject.JournalLine != null || MatchedBusinessEventId.HasValue ? MatchStatus.Approved : MatchStatus.Unmatched;

        public int? MatchedBankFeedRuleId => BusinessObject.ProposedLine?.BankFeedRuleId;

        public BankFeedRuleType? MatchedBankFeedRuleType => BusinessObject.ProposedLine?.RuleType;

        public bool IsTransactionRuleMatch => BusinessObject.ProposedLine != null;

        public bool IsInvoiceRuleMatch => MatchedBankFeedRuleType == BankFeedRuleType.Invoices;

        public bool IsBillRuleMatch => MatchedBankFeedRuleType == BankFeedRuleType.Bills;

        /// <summary>Several journal lines of the line's amount were found, so none is picked.</summary>
        public bool IsMultipleMatches => ((BusinessObject as VALNEVIK.Huxley.Domain.LLBLGen.DTOs.BankFeedStatementLine)?.SuggestedMatches?.Count() ?? 0) > 1;

        private int? _matchedBusinessEventId;

        /// <summary>A transaction recorded for the line takes the place of a suggested journal line.</summary>
        public int? MatchedJournalLineId => _matchedBusinessEventId.HasValue ? null : BusinessObject.ApprovedBankFeedJournalLine?.JournalLineId ?? BusinessObject.JournalLine?.JournalLineId;

        public int? MatchedBusinessEventId => _matchedBusinessEventId ?? BusinessObject.ProposedLine?.BusinessEventId ?? BusinessObject.JournalLine?.JournalParent?.BusinessEventId;

        public string MatchedEventId => BusinessObject.JournalLine?.JournalParent?.EventIdentifier ?? BusinessObject.ProposedLine?.EventId;

        public string MatchedMemo => BusinessObject.JournalLine?.JournalParent?.Memo ?? BusinessObject.ProposedLine?.Memo;

        public void UpdateMatchedBusinessEventId(int? businessEventId)
        {
            _matchedBusinessEventId = businessEventId;
            OnPropertyChanged(nameof(MatchStatus));
        }

        public void UpdateRuleInfo(IBankFeedProposedLine proposal)
        {
            BusinessObject.ProposedLine = proposal;
            OnPropertyChanged(nameof(MatchedMemo));
            OnPropertyChanged(nameof(MatchStatus));
        }

        public DateTime? MatchedDate => BusinessObject.JournalLine?.JournalParent?.DateOccurred;

        public bool IsApproving { get; private set; }

        public void SetApprovingState(bool isApproving)
        {
            IsApproving = isApproving;
            OnPropertyChanged(nameof(IsApproving));
        }

        /// <summary>Shows the line as matched to the journal line its approval recorded.</summary>
        public void UpdateMatchInfo(IBankFeedJournalLine approved)
        {
            BusinessObject.JournalLine = approved.JournalLine;
            BusinessObject.ApprovedBankFeedJournalLine = approved;
            OnPropertyChanged(nameof(MatchStatus));
        }

        public void RemoveMatchJournalLine()
        {
            BusinessObject.JournalLine = null;
            BusinessObject.ApprovedBankFeedJournalLine = null;
            OnPropertyChanged(nameof(MatchStatus));
        }
    }
}
