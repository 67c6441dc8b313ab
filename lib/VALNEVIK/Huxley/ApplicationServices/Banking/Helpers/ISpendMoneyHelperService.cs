/*
 * Validates spend-money helpers, previews their journal lines and converts in both directions
 * between a helper and a cash payment event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    public interface ISpendMoneyHelperService : IServiceBase, IValidator
    {
        IEnumerable<IJournalTransaction> PreviewJournal(ISpendMoneyHelperObject helperObject);
        ICashPaymentEvent ConvertHelperToEvent(ISpendMoneyHelperObject helperObject);
        /// <summary>
        /// The reverse of ConvertHelperToEvent, so a saved payment can be loaded back into a
        /// helper.
        /// </summary>
        ISpendMoneyHelperObject ConvertEventToHelper(ICashPaymentEvent businessEvent);
    }
}
