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

        public DateTime Date => BusinessObject.Date;

        public decimal? Deposit => BusinessObject.Deposit;

        public string DescriptionDisplay => BusinessObject.Description;

        public decimal? Withdrawal => BusinessObject.Withdrawal;
    }
}
