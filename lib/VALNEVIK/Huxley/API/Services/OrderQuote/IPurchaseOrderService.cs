/*
 * Purchase order service: sets one document action on many orders by id at once, and hands out new
 * item, header, subtotal and freight lines for building an order.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.OrderQuote
{
    public interface IPurchaseOrderService : IBusinessObjectService<IPurchaseOrder>
    {
        void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction);
        VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderItemLine GetNewItemLine();
        VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderHeaderLine GetNewHeaderLine();
        VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderSubTotalLine GetNewSubTotalLine();
        VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderFreightLine GetNewFreightLine();
    }
}
