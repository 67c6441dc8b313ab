/*
 * Adds deletion, two numbering series and a factory for each line kind to the purchase quote
 * service.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.OrderQuote;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntPurchaseQuoteService : IPurchaseQuoteService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        /// <summary>The next purchase number.</summary>
        string GetNextEventId();
        /// <summary>
        /// The miscellaneous series has its own next id, separate from GetNextEventId.
        /// </summary>
        string GetNextMiscEventId();
        IPurchaseQuoteItemLine GetNewItemLine();
        IPurchaseQuoteHeaderLine GetNewHeaderLine();
        IPurchaseQuoteSubTotalLine GetNewSubTotalLine();
        IPurchaseQuoteFreightLine GetNewFreightLine();
        IPurchaseQuoteMiscellaneousLine GetNewMiscellaneousLine();
        IPurchaseQuoteProfessionalLine GetNewProfessionalLine();
        /// <summary>
        /// GetNewLine returns the general financial line type, while the other factories return a
        /// specific line type each.
        /// </summary>
        IPurchaseQuoteFinancialLine GetNewLine();
    }
}
