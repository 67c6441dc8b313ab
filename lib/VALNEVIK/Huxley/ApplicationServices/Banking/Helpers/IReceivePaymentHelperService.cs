/*
 * Builds a preview of the journal lines that a receive-payment helper object would post.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    public interface IReceivePaymentHelperService : IServiceBase
    {
        IEnumerable<IJournalTransaction> PreviewJournal(IReceivePaymentHelperObject helperObject);
    }
}
