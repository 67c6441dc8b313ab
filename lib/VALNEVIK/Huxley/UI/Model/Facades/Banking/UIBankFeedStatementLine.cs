using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A line of a bank feed statement.</summary>
    public class UIBankFeedStatementLine : UIObject<IBankFeedStatementLine>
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
    }
}
