/*
 * Typed list of UIJournalTransactionLine facades over journal transactions, built from whatever
 * sequence the constructor receives.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    public class UIJournalTransactionLineList : UIModelList<UIJournalTransactionLine, IJournalTransaction>
    {
        public UIJournalTransactionLineList(IEnumerable<IJournalTransaction> lines) : base(lines)
        {
        }
    }
}
