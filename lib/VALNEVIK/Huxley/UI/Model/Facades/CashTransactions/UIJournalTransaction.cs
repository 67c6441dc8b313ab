/*
 * Journal transaction facade whose only member shows the transaction's memo under the name
 * Description.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    public class UIJournalTransaction : UIObject<IJournalTransaction>
    {
        public UIJournalTransaction()
        {
        }

        public UIJournalTransaction(IJournalTransaction businessObject) : base(businessObject)
        {
        }

        public string Description => BusinessObject.Memo;
    }
}
