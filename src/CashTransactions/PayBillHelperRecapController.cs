/*
 * Shows the journal transactions a pay-bill helper object would produce, asking the base class's
 * ObjectService to preview them for the current event's business object.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PayBillHelperRecapController : RecapTransactionsHelperController<IPayBillHelperService, IPayBillHelperObject, UIObjectList<UIPayBillHelperObject, IPayBillHelperObject>, UIPayBillHelperObject>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Use Helper Journals
            if (CurrentEvent != null)
                return ObjectService.PreviewJournal(CurrentEvent.BusinessObject);

            // Null, not an empty list, signals that no event is selected.
            return null;
        }
    }
}
