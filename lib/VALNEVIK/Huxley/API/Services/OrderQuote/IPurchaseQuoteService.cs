/*
 * Purchase quote service that, beyond the shared business object calls, sets one document action
 * on many quotes by id.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.OrderQuote
{
    public interface IPurchaseQuoteService : IBusinessObjectService<IPurchaseQuote>
    {
        void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction);
    }
}
