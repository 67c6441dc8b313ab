using System;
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

        private MatchStatus? _matchStatus;

        /// <summary>A line shown with a journal line is ready to approve until its match is approved.</summary>
        public MatchStatus MatchStatus => _matchStatus ?? (BusinessObject.JournalLine != null ? MatchStatus.Approved : MatchStatus.Unmatched);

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
            _matchStatus = MatchStatus.Matched;
            OnPropertyChanged(nameof(MatchStatus));
        }

        public void RemoveMatchJournalLine()
        {
            BusinessObject.JournalLine = null;
            _matchStatus = MatchStatus.Unmatched;
            OnPropertyChanged(nameof(MatchStatus));
        }
    }
}
