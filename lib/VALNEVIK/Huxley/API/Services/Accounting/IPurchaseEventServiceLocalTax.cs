using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    /// <summary>Works out the tax of a line of a bill being entered, without the company file.</summary>
    public interface IPurchaseEventServiceLocalTax : IServiceBase
    {
        void SetTaxLocally(IPurchaseEvent purchase, int lineNumber, ITaxCode taxCode, decimal amount, IDictionary<int, ITaxCode> taxCodes);
    }
}
