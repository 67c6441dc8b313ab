/*
 * Previews the journals of a receive-money helper object for the recap view. It returns null when
 * no event is current, and otherwise the result of the base class's ObjectService.PreviewJournal
 * for the event's business object.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class ReceiveMoneyHelperRecapController : RecapTransactionsHelperController<IReceiveMoneyHelperService, IReceiveMoneyHelperObject, UIObjectList<UIReceiveMoneyHelperObject, IReceiveMoneyHelperObject>, UIReceiveMoneyHelperObject>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Use Helper Journals
            return CurrentEvent == null ? null : ObjectService.PreviewJournal(CurrentEvent.BusinessObject);
        }
    }
}
