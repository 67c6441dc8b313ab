/*
 * Extends the event contract for sales. It returns blank payment schedules, lines and freight
 * lines, two numbering series, and a batch fetch by ids. It also sets a document action on many
 * sales at once and builds new finance charge and discount sales.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface ISaleEventService : IEventService<ISaleEvent>
    {
        IInvoicePaymentSchedule GetNewPaymentSchedule();
        /// <summary>
        /// Fetches several sales in one call from a collection of ids rather than one GetItemById
        /// per id.
        /// </summary>
        IEnumerable<ISaleEvent> GetMultipleItemsById(IEnumerable<int> ids);
        ISaleEventLine GetNewLine();
        ISaleEventFreightLine GetNewFreightLine();
        string GetNextEventId();
        /// <summary>
        /// A separate miscellaneous numbering series, apart from GetNextEventId.
        /// </summary>
        string GetNextMiscEventId();
        void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction);
        ISaleEvent GetNewFinanceCharge();
        /// <summary>
        /// The two overloads build a new discount sale from either an existing sale or a sale
        /// order. Both take the discount as a decimal.
        /// </summary>
        ISaleEvent GetNewDiscount(ISaleEvent sale, decimal discount);
        ISaleEvent GetNewDiscount(ISaleOrder order, decimal discount);
    }
}
