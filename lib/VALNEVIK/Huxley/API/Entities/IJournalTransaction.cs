using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One journal line a business event posts: an account debited or credited.</summary>
    public interface IJournalTransaction
    {
        int AccountId { get; }
        DateTime Date { get; }
        string Memo { get; }
        decimal Debit { get; }
        decimal Credit { get; }

        /// <summary>The short code of the journal the line is posted in, such as CD; null for a general journal.</summary>
        string Src { get; }

        /// <summary>The lines of the journal transaction; a posted line is a transaction of its one line.</summary>
        IEnumerable<IJournalTransaction> JournalLines { get; }

        /// <summary>Whether the line is posted to its account's balance (not void).</summary>
        bool IsPostedToAccounts { get; }

        /// <summary>The statement date the line was reconciled at; null while unreconciled.</summary>
        DateTime? ReconciledDate { get; }

        /// <summary>Whether the line credits its account.</summary>
        bool IsCredit { get; }

        /// <summary>The line's amount, on the side it is posted.</summary>
        VALNEVIK.Huxley.API.Core.MutableAmount Amount { get; }
    }
}
