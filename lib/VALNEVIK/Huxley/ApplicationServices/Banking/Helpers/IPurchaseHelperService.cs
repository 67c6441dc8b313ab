/*
 * Validates purchase helper objects, previews their journal lines and turns a helper into a
 * purchase event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    public interface IPurchaseHelperService : IServiceBase, IValidator
    {
        IEnumerable<IJournalTransaction> PreviewJournal(IPurchaseHelperObject helperObject);
        IPurchaseEvent ConvertHelperToEvent(IPurchaseHelperObject helperObject);
    }
}
