using System;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    /// <summary>One row of a transaction recap: a line (LineIndex) of a journal transaction, with the transaction's journal, date and description.</summary>
    public class UIJournalTransactionFlat : UIObject<IJournalTransaction>
    {
        public UIJournalTransactionFlat()
        {
        }

        public UIJournalTransactionFlat(IJournalTransaction transaction) : base(transaction)
        {
        }

        public int LineIndex { get; set; }

        public RecapDisplayType RecapDisplayType { get; set; }

        /// <summary>The journal of the transaction; a transaction that names none is a general journal.</summary>
        public SourceJournalTypes JournalType
        {
            get
            {
                SourceJournalTypes type;
                return Enum.TryParse(BusinessObject.Src, out type) ? type : SourceJournalTypes.GJ;
            }
        }

        public DateTime? DateOccurred => BusinessObject.Date;

        public string Description => BusinessObject.Memo;

        private IJournalTransaction Line => BusinessObject.JournalLines.ElementAt(LineIndex);

        public int AccountId => Line.AccountId;

        /// <summary>The line's account as lists show it: its number, then its name.</summary>
        public string AccountName
        {
            get
            {
                IAccount account;
                return Context != null && Context.TryGetReferenceObject(AccountId, out account) ? account.Identifier + " " + account.Name : null;
            }
        }

        public string Memo => Line.Memo;

        public decimal Debit => Line.Debit;

        public decimal Credit => Line.Credit;
    }
}
