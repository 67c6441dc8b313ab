/*
 * Creates, numbers, totals and checks purchase orders in the company file. Blank orders and lines
 * are built here. On insert and update, PurchaseRules.Prepare first fills the number, Uid, due
 * date, line numbers and totals before the base store takes over, and Validate hands the checks to
 * PurchaseRules.Check. SetTax uses the same tax formula as Prepare, so a line's tax set here is
 * worked out again on save. A duplicate is a copy of a stored order with its identity, payment and
 * received quantities cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Purchase orders: numbered and totalled when saved; they post nothing until received as a bill.</summary>
    public class PurchaseOrderService : StoreService<IPurchaseOrder, PurchaseOrder>, IIntPurchaseOrderService
    {
        /// <summary>Records how the purchases were sent to the supplier.</summary>
        public void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction)
        {
            // Only stored orders whose Id is in the list change; unknown ids are skipped, and one
            // Save writes them all.
            foreach (var record in Records.Where(r => purchaseIds.Contains(r.Id)))
            {
                record.DocumentAction = documentAction;
            }
            Database.Save();
        }

        public PurchaseOrderService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPurchaseOrder GetNewItem()
        {
            // A new order is dated and due today and carries a fresh Uid; its number is left blank
            // for Prepare to fill on insert.
            return new PurchaseOrder { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public string GetNextEventId()
        {
            // This is only a preview: nothing is reserved until an order carrying the number is
            // saved.
            return PurchaseRules.NextNumber(Records);
        }

        /// <summary>Miscellaneous purchases are numbered with the others.</summary>
        public string GetNextMiscEventId()
        {
            return GetNextEventId();
        }

        public IPurchaseOrderItemLine GetNewItemLine()
        {
            return new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseOrderHeaderLine GetNewHeaderLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Header };
        }

        public IPurchaseOrderSubTotalLine GetNewSubTotalLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.SubTotal };
        }

        /// <summary>The freight line, on the linked freight expense account.</summary>
        public IPurchaseOrderFreightLine GetNewFreightLine()
        {
            // The account is the default account set for purchase freight; with none set, the line
            // has no account.
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Freight, Description = "Freight", AccountId = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.PurchaseFreight)?.AccountId };
        }

        public IPurchaseOrderMiscellaneousLine GetNewMiscellaneousLine()
        {
            return new PurchaseMiscellaneousLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseOrderProfessionalLine GetNewProfessionalLine()
        {
            return new PurchaseProfessionalLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseOrderFinancialLine GetNewLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public override IPurchaseOrder InsertItem(IPurchaseOrder item, out IEnumerable<IValidationResult> results)
        {
            // Prepare runs first so the number and totals are filled before the base insert;
            // EventId then follows the number Prepare may just have assigned.
            PurchaseRules.Prepare(Database, (PurchaseOrder)item, Records);
            ((PurchaseOrder)item).EventId = ((PurchaseOrder)item).PurchaseNumber;
            return base.InsertItem(item, out results);
        }

        public override IPurchaseOrder UpdateItem(IPurchaseOrder item, out IEnumerable<IValidationResult> results)
        {
            // Line numbers and totals are worked out again on every update, so a line's amount is
            // recomputed from quantity and price whenever both are non-zero.
            PurchaseRules.Prepare(Database, (PurchaseOrder)item, Records);
            return base.UpdateItem(item, out results);
        }

        public IPurchaseOrder GetDuplicatePOWithoutRI(IPurchaseOrder order)
        {
            var copy = (PurchaseOrder)Database.Copy(order);
            // Id and Uid are cleared, and Prepare gives the copy a new Uid when it is inserted;
            // payment, back-order link and received quantities start again at zero.
            copy.Id = 0;
            copy.Uid = Guid.Empty;
            copy.AmountPaid = 0;
            copy.BackOrderedEventId = null;
            foreach (var line in copy.Lines)
            {
                line.Received = 0;
            }
            return copy;
        }

        public void SetTax(IPurchaseOrder order, int index, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup taxCode)
        {
            // Keeps the line's present amount and only changes its tax code and tax.
            SetTax(order, index, taxCode, order.Lines[index].Amount);
        }

        public void SetTax(IPurchaseOrder order, int index, VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup taxCode, decimal amount)
        {
            var line = order.Lines[index];
            var rate = Database.Table<TaxCode>().FirstOrDefault(t => t.Id == taxCode?.Id)?.Rate ?? 0;
            line.Amount = amount;
            line.TaxCodeId = taxCode?.Id;
            // Inclusive tax is taken out of the amount and exclusive tax is added: at 10%, an
            // inclusive 110.00 holds 10.00 tax and an exclusive 100.00 carries 10.00. A missing
            // tax code gives a rate of 0.
            line.TaxAmount = Math.Round(order.IsTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }

        /// <summary>An order is of the item layout when any of its lines is an item bought.</summary>
        public bool IsPurchaseOrderItemLayout(int id)
        {
            // An unknown id gives false.
            return Records.FirstOrDefault(r => r.Id == id)?.Lines.Any(l => l.ItemId != null) ?? false;
        }

        protected override IEnumerable<IValidationResult> Validate(IPurchaseOrder item)
        {
            return PurchaseRules.Check(Database, (PurchaseOrder)item, Records);
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IPurchaseOrder item)
        {
            // Any non-zero paid amount, even a negative one, blocks deletion.
            if (((PurchaseOrder)item).AmountPaid != 0)
            {
                yield return new ValidationResult(Severity.Error, "AmountPaid", "An order holding a deposit cannot be deleted.");
            }
        }
    }
}
