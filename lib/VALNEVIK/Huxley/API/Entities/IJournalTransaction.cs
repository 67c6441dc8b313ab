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
    }
}
