/*
 * Sets a sale line's tax code and tax amount from a rate, and hands out blank sales and new lines
 * for entry without saving anything. The rate comes from the supplied taxCodes dictionary when it
 * holds the code's id, so the caller's rates take precedence over the code object's own. Tax is
 * taken out of the amount on tax-inclusive sales and added on top otherwise. The line factories
 * all go through SaleRules.NewLine, most of them as normal lines.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Gives a line of a sale being entered its tax code and the tax in its amount, from the tax codes at hand.</summary>
    public class SaleEventServiceLocalTax : ISaleEventServiceLocalTax
    {
        private readonly CompanyFileDatabase _database;

        public SaleEventServiceLocalTax(CompanyFileDatabase database)
        {
            _database = database;
        }

        public void SetTaxLocally(ISaleEvent sale, int lineNumber, ITaxCode taxCode, decimal amount, IDictionary<int, ITaxCode> taxCodes)
        {
            // lineNumber indexes the sale's Lines. The sale must be a SaleEvent and the line a
            // SaleLine, or the casts throw.
            var line = (SaleLine)sale.Lines[lineNumber];
            ITaxCode known;
            // The rate is the dictionary's entry for the code's id if present, otherwise the
            // code's own rate, or 0 when no code is given. With no code, the line's TaxCodeId is
            // cleared and its tax is 0.
            var rate = taxCode != null && taxCodes.TryGetValue(taxCode.Id, out known) ? known.Rate : taxCode?.Rate ?? 0;
            line.TaxCodeId = taxCode?.Id;
            // Inclusive tax is amount × rate / (100 + rate) and exclusive tax is amount × rate /
            // 100, rounded to cents with Math.Round's default to-even rule. At 10%, inclusive 110
            // gives 10.00 and exclusive 110 gives 11.00.
            line.TaxAmount = Math.Round(((SaleEvent)sale).IsTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }

        public ISaleEventNewLine GetNewLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Normal);
        }

        public ISaleEvent GetNewItem()
        {
            // A bare SaleEvent with no dates or Uid set, unlike SaleEventService.GetNewItem.
            return new SaleEvent();
        }

        /// <summary>Works out the tax of the line on its own amount and answers the sale.</summary>
        public ISaleEvent SetTaxLocally(ISaleEvent sale, int lineNumber, ITaxCode taxCode, IDictionary<int, ITaxCode> taxCodes)
        {
            // Uses the line's own amount and returns the same sale object it was given.
            SetTaxLocally(sale, lineNumber, taxCode, sale.Lines[lineNumber].Amount.Value, taxCodes);
            return sale;
        }

        public ISaleEventFinancialLine GetNewMiscellaneousLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Normal);
        }

        public ISaleEventFinancialLine GetNewProfessionalLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Normal);
        }

        public ISaleEventItemLine GetNewItemLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Normal);
        }

        public ISaleEventTimeBillingLine GetNewTimeBillingLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Normal);
        }

        public ISaleEventHeaderLine GetNewHeaderLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.Header);
        }

        public ISaleEventSubTotalLine GetNewSubTotalLine()
        {
            return SaleRules.NewLine(_database, EnterSalesLineTypes.SubTotal);
        }
    }
}
