using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Quotes: numbered and totalled when saved; they post nothing.</summary>
    public class SaleQuoteService : StoreService<ISaleQuote, SaleQuote>, IIntSaleQuoteService
    {
        public SaleQuoteService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ISaleQuote GetNewItem()
        {
            return new SaleQuote { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public override ISaleQuote InsertItem(ISaleQuote item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleQuote)item, Records);
            ((SaleQuote)item).EventId = ((SaleQuote)item).InvoiceNumber;
            return base.InsertItem(item, out results);
        }

        public override ISaleQuote UpdateItem(ISaleQuote item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleQuote)item, Records);
            return base.UpdateItem(item, out results);
        }

        protected override void OnSaving(SaleQuote record)
        {
            SaleRules.MoveNumberOn(Database, record);
        }

        protected override IEnumerable<IValidationResult> Validate(ISaleQuote item)
        {
            return SaleRules.Check(Database, (SaleQuote)item, Records);
        }
    }
}
