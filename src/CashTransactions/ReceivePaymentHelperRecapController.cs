/*
 * Produces the journal preview of a receive-payment helper object through the base class's
 * ObjectService, using the business object that backs the current event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class ReceivePaymentHelperRecapController : RecapTransactionsHelperController<IReceivePaymentHelperService, IReceivePaymentHelperObject, UIObjectList<UIReceivePaymentHelperObject, IReceivePaymentHelperObject>, UIReceivePaymentHelperObject>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Use Helper Journals
            if (CurrentEvent != null)
                return ObjectService.PreviewJournal(CurrentEvent.BusinessObject);

            // This is reached only when no event is selected, and null here means there is nothing
            // to show.
            return null;
        }
    }
}
