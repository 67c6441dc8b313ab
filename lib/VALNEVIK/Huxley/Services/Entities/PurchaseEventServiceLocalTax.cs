using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Gives a line of a bill being entered its tax code and the tax in its amount, from the tax codes at hand.</summary>
    public class PurchaseEventServiceLocalTax : IPurchaseEventServiceLocalTax
    {
        public PurchaseEventServiceLocalTax(CompanyFileDatabase database)
        {
        }

        public void SetTaxLocally(IPurchaseEvent purchase, int lineNumber, ITaxCode taxCode, decimal amount, IDictionary<int, ITaxCode> taxCodes)
        {
            var line = (PurchaseLine)purchase.Lines[lineNumber];
            ITaxCode known;
            var rate = taxCode != null && taxCodes.TryGetValue(taxCode.Id, out known) ? known.Rate : taxCode?.Rate ?? 0;
            line.TaxCodeId = taxCode?.Id;
            line.TaxAmount = Math.Round(((PurchaseEvent)purchase).IsTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }
    }
}
