using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The journal lines a transaction journal search found.</summary>
    public class TransactionJournalResult
    {
        public IEnumerable<IFindTransactionDebitCredit> JournalTransactionList { get; set; }
    }
}
