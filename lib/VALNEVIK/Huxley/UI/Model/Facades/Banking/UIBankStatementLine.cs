using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A line of an imported bank statement.</summary>
    public class UIBankStatementLine : UIObject<IBankStatementLine>
    {
        public UIBankStatementLine()
        {
        }

        public UIBankStatementLine(IBankStatementLine line) : base(line)
        {
        }

        public DateTime Date => BusinessObject.Date;

        public decimal? Deposit => BusinessObject.Deposit;

        public decimal? Withdrawal => BusinessObject.Withdrawal;

        public string Description => BusinessObject.Description;

        public string Reference => BusinessObject.Reference;

        /// <summary>Whether the line has been matched to a transaction on the screen.</summary>
        public bool Matched { get; set; }
    }
}
