/*
 * Quotes are created, numbered, prepared and checked with SaleRules, the helpers shared with
 * orders and invoices, and saving one only moves the quote sequence on. Inserts and updates run
 * SaleRules.Prepare before the base store saves, and inserts also copy the prepared InvoiceNumber
 * into EventId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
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
            // A blank quote dated and due today, with a fresh Uid.
            return new SaleQuote { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public ISaleQuoteFinancialLine GetNewLine()
        {
            // These factories differ only in the line type passed to SaleRules.NewLine;
            // miscellaneous, professional, item and time-billing lines are all normal lines.
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleQuoteFinancialLine GetNewMiscellaneousLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleQuoteFinancialLine GetNewProfessionalLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleQuoteItemLine GetNewItemLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleQuoteTimeBillingLine GetNewTimeBillingLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleQuoteHeaderLine GetNewHeaderLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Header);
        }

        public ISaleQuoteSubTotalLine GetNewSubTotalLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.SubTotal);
        }

        public ISaleQuoteFreightLine GetNewFreightLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Freight);
        }

        public string GetNextEventId()
        {
            // Reads the next number from the sales quote sequence.
            return SaleRules.NextNumber(Database, IdentifierSequenceEventType.SalesQuote);
        }

        public string GetNextMiscEventId()
        {
            return SaleRules.NextMiscNumber(Records);
        }

        public void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction)
        {
            // Saves straight away after setting the action on each listed quote.
            SaleRules.SetDocumentAction(Records, ids, documentAction);
            Database.Save();
        }

        public override ISaleQuote InsertItem(ISaleQuote item, out IEnumerable<IValidationResult> results)
        {
            // EventId is copied from InvoiceNumber only on insert, after Prepare has run.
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
            // Quotes are checked only by SaleRules.Check, with no locked-period or account checks.
            return SaleRules.Check(Database, (SaleQuote)item, Records);
        }
    }
}
