/*
 * Validates receive-money helpers, previews their journal lines and converts in both directions
 * between a helper and a cash receipt event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    public interface IReceiveMoneyHelperService : IServiceBase, IValidator
    {
        IEnumerable<IJournalTransaction> PreviewJournal(IReceiveMoneyHelperObject helperObject);
        ICashReceiptEvent ConvertHelperToEvent(IReceiveMoneyHelperObject helperObject);
        /// <summary>
        /// The reverse of ConvertHelperToEvent, so a saved receipt can be loaded back into a
        /// helper.
        /// </summary>
        IReceiveMoneyHelperObject ConvertEventToHelper(ICashReceiptEvent businessEvent);
    }
}
