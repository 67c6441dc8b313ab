using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A journal transaction of several lines, such as a payment posts, shown as one in a recap.</summary>
    public class JournalTransactionGroup : IJournalTransaction
    {
        private readonly List<JournalTransaction> _lines;

        public JournalTransactionGroup(List<JournalTransaction> lines, DateTime date, string memo, string src)
        {
            _lines = lines;
            Date = date;
            Memo = memo;
            Src = src;
        }

        public int AccountId => _lines.Select(l => l.AccountId).FirstOrDefault();
        public DateTime Date { get; }
        public string Memo { get; }
        public decimal Debit => _lines.Sum(l => l.Debit);
        public decimal Credit => _lines.Sum(l => l.Credit);
        public string Src { get; }
        public IEnumerable<IJournalTransaction> JournalLines => _lines;
        public bool IsPostedToAccounts => _lines.All(l => l.IsPostedToAccounts);

        /// <summary>A transaction of several lines is reconciled line by line, not as a whole.</summary>
        public DateTime? ReconciledDate => null;
        public bool IsCredit => Credit > Debit;
        public MutableAmount Amount => new MutableAmount { Value = Debit };
    }
}
