/*
 * Exposes flat journal transactions with local and originating currency codes and a display type.
 * It also builds group text for any one transaction.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public interface IRecapTransactionsController
    {
        IEnumerable<UIJournalTransactionFlat> JournalList { get; }
        string LocalCurrency { get; }
        string OriginatingCurrency { get; }
        RecapDisplayType RecapDisplayType { get; }

        string GetGroupText(UIJournalTransactionFlat transaction);
    }
}
