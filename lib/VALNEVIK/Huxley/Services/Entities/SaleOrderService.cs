/*
 * Sales orders are created, numbered, prepared and checked with the same SaleRules helpers as
 * invoices and quotes, but saving one posts nothing to the journal, registers or stock; OnSaving
 * only moves the order sequence on. Inserts and updates run SaleRules.Prepare before the base
 * store saves, and inserts also copy the prepared InvoiceNumber into EventId. An order can also be
 * looked up from the invoice it was back-ordered into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Orders: numbered and totalled when saved; they post nothing until made an invoice.</summary>
    public class SaleOrderService : StoreService<ISaleOrder, SaleOrder>, IIntSaleOrderService
    {
        public SaleOrderService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ISaleOrder GetNewItem()
        {
            // A blank order dated and due today, with a fresh Uid.
            return new SaleOrder { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public ISaleOrderFinancialLine GetNewLine()
        {
            // The line factories differ only in the type passed to SaleRules.NewLine;
            // miscellaneous, professional, item and time-billing lines are all normal lines.
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleOrderFinancialLine GetNewMiscellaneousLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleOrderFinancialLine GetNewProfessionalLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleOrderItemLine GetNewItemLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleOrderTimeBillingLine GetNewTimeBillingLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Normal);
        }

        public ISaleOrderHeaderLine GetNewHeaderLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Header);
        }

        public ISaleOrderSubTotalLine GetNewSubTotalLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.SubTotal);
        }

        public ISaleOrderFreightLine GetNewFreightLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Freight);
        }

        public string GetNextEventId()
        {
            // Reads the next number from the sales order sequence.
            return SaleRules.NextNumber(Database, IdentifierSequenceEventType.SalesOrder);
        }

        public string GetNextMiscEventId()
        {
            return SaleRules.NextMiscNumber(Records);
        }

        public void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction)
        {
            // Saves straight away after setting the action on each listed order.
            SaleRules.SetDocumentAction(Records, ids, documentAction);
            Database.Save();
        }

        public ISaleOrder GetSaleOrdersByBackOrderSaleEventId(int saleEventId)
        {
            // Finds the invoice by id, then the first order whose BackOrderedEventId equals that
            // invoice's number; the result is null if either is missing.
            var invoice = Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleEventId);
            var order = invoice == null ? null : Records.FirstOrDefault(o => o.BackOrderedEventId == invoice.InvoiceNumber);
            return order == null ? null : Database.Copy(order);
        }

        public override ISaleOrder InsertItem(ISaleOrder item, out IEnumerable<IValidationResult> results)
        {
            // EventId is set from InvoiceNumber only on insert; UpdateItem leaves it as given.
            SaleRules.Prepare(Database, (SaleOrder)item, Records);
            ((SaleOrder)item).EventId = ((SaleOrder)item).InvoiceNumber;
            return base.InsertItem(item, out results);
        }

        public override ISaleOrder UpdateItem(ISaleOrder item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleOrder)item, Records);
            return base.UpdateItem(item, out results);
        }

        protected override void OnSaving(SaleOrder record)
        {
            SaleRules.MoveNumberOn(Database, record);
        }

        protected override IEnumerable<IValidationResult> Validate(ISaleOrder item)
        {
            // Orders get only SaleRules.Check here, with no locked-period or account checks like
            // those on invoices.
            return SaleRules.Check(Database, (SaleOrder)item, Records);
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(ISaleOrder item)
        {
            // Any deposit recorded against the order blocks deletion; no locked-period check is
            // made.
            if (((SaleOrder)item).AmountPaid != 0)
            {
                yield return new ValidationResult(Severity.Error, "AmountPaid", "An order holding a deposit cannot be deleted.");
            }
        }
    }
}
