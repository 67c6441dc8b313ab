/*
 * Validates sale helper objects, previews their journal lines and turns a helper into a sale
 * event.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    public interface ISaleHelperService : IServiceBase, IValidator
    {
        IEnumerable<IJournalTransaction> PreviewJournal(ISaleHelperObject helperObject);
        ISaleEvent ConvertHelperToEvent(ISaleHelperObject helperObject);
    }
}
