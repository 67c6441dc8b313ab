/*
 * Extends the generic contract for sale orders. It has a factory for each line kind and two
 * numbering series. It also sets a document action on many orders at once and finds the order tied
 * to a back-ordered invoice.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface ISaleOrderService : IBusinessObjectService<ISaleOrder>
    {
        ISaleOrderFinancialLine GetNewLine();
        /// <summary>
        /// GetNewLine, GetNewMiscellaneousLine and GetNewProfessionalLine all return the same
        /// financial line type, so only the call tells them apart.
        /// </summary>
        ISaleOrderFinancialLine GetNewMiscellaneousLine();
        ISaleOrderFinancialLine GetNewProfessionalLine();
        /// <summary>
        /// Item, time billing, header, subtotal and freight lines each have their own line type and
        /// factory.
        /// </summary>
        ISaleOrderItemLine GetNewItemLine();
        ISaleOrderTimeBillingLine GetNewTimeBillingLine();
        ISaleOrderHeaderLine GetNewHeaderLine();
        ISaleOrderSubTotalLine GetNewSubTotalLine();
        ISaleOrderFreightLine GetNewFreightLine();
        string GetNextEventId();
        /// <summary>
        /// A miscellaneous numbering series kept apart from GetNextEventId.
        /// </summary>
        string GetNextMiscEventId();
        /// <summary>
        /// Applies one document action to every order id in the collection.
        /// </summary>
        void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction);
        /// <summary>The order that holds what the invoice of that id back-ordered, or null.</summary>
        ISaleOrder GetSaleOrdersByBackOrderSaleEventId(int saleEventId);
    }
}
