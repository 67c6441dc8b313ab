/*
 * Extends the generic contract for sale quotes. It has a factory for each line kind, two numbering
 * series, and a call that sets a document action on many quotes at once.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ISaleQuoteService : IBusinessObjectService<ISaleQuote>
    {
        ISaleQuoteFinancialLine GetNewLine();
        /// <summary>
        /// The miscellaneous and professional factories return the same financial line type as
        /// GetNewLine.
        /// </summary>
        ISaleQuoteFinancialLine GetNewMiscellaneousLine();
        ISaleQuoteFinancialLine GetNewProfessionalLine();
        ISaleQuoteItemLine GetNewItemLine();
        ISaleQuoteTimeBillingLine GetNewTimeBillingLine();
        ISaleQuoteHeaderLine GetNewHeaderLine();
        ISaleQuoteSubTotalLine GetNewSubTotalLine();
        ISaleQuoteFreightLine GetNewFreightLine();
        string GetNextEventId();
        /// <summary>
        /// A miscellaneous numbering series kept apart from GetNextEventId.
        /// </summary>
        string GetNextMiscEventId();
        void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction);
    }
}
