/*
 * Typed entity list of UIJournalTransaction facades; all behaviour comes from UIEntityList.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    public class UIJournalTransactionList : UIEntityList<UIJournalTransaction, IJournalTransaction>
    {
    }
}
