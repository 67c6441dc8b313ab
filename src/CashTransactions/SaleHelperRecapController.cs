/*
 * Gives the recap view the journal transactions a sale helper object would create, as previewed by
 * the base class's ObjectService for the current event's business object.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class SaleHelperRecapController : RecapTransactionsHelperController<ISaleHelperService, ISaleHelperObject, UIObjectList<UISaleHelperObject, ISaleHelperObject>, UISaleHelperObject>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Use Helper Journals
            if (CurrentEvent != null)
                return ObjectService.PreviewJournal(CurrentEvent.BusinessObject);

            // No current event yields null rather than an empty list.
            return null;
        }
    }
}
