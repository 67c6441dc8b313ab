using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Gives a line of a sale being entered its tax code and the tax in its amount, from the tax codes at hand.</summary>
    public class SaleEventServiceLocalTax : ISaleEventServiceLocalTax
    {
        public SaleEventServiceLocalTax(CompanyFileDatabase database)
        {
        }

        public void SetTaxLocally(ISaleEvent sale, int lineNumber, ITaxCode taxCode, decimal amount, IDictionary<int, ITaxCode> taxCodes)
        {
            var line = (SaleLine)sale.Lines[lineNumber];
            ITaxCode known;
            var rate = taxCode != null && taxCodes.TryGetValue(taxCode.Id, out known) ? known.Rate : taxCode?.Rate ?? 0;
            line.TaxCodeId = taxCode?.Id;
            line.TaxAmount = Math.Round(((SaleEvent)sale).IsTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }
    }
}
