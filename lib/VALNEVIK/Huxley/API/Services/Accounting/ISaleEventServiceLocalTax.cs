using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    /// <summary>Works out the tax of a line of a sale being entered, without the company file, and gives new lines for it.</summary>
    public interface ISaleEventServiceLocalTax : IServiceBase
    {
        void SetTaxLocally(ISaleEvent sale, int lineNumber, ITaxCode taxCode, decimal amount, IDictionary<int, ITaxCode> taxCodes);
        ISaleEventNewLine GetNewLine();
        ISaleEvent GetNewItem();
        ISaleEvent SetTaxLocally(ISaleEvent sale, int lineNumber, ITaxCode taxCode, IDictionary<int, ITaxCode> taxCodes);
        ISaleEventFinancialLine GetNewMiscellaneousLine();
        ISaleEventFinancialLine GetNewProfessionalLine();
        ISaleEventItemLine GetNewItemLine();
        ISaleEventTimeBillingLine GetNewTimeBillingLine();
        ISaleEventHeaderLine GetNewHeaderLine();
        ISaleEventSubTotalLine GetNewSubTotalLine();
    }
}
